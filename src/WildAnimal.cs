/*
 * Base for roaming animals driven by AnimalBehavior. Each enable turns on auto repath, creates and
 * initializes a fresh behavior, thinks once, randomizes RVO priority and registers the animal with
 * Game; disabling unregisters it. Think sets a visibility condition from the main camera's
 * viewport before the schedules run. Any damage kills the animal at once and removes it from its
 * spawner, which also supplies its cell and its random roaming points.
 */
using UnityEngine;
using Pathfinding;
using GalaxyEngine;
using GPUInstancer;
using GPUInstancer.CrowdAnimations;

public class WildAnimal : BaseAgent {

    [SerializeField]
    bool m_canSleep;

    [SerializeField]
    protected AnimalType m_animalType;

    public enum AnimalStateType {
        WALK,
        EAT,
        STAND,
        SLEEP,
    }

    bool m_needCheckPath;

    WildAnimalSpawner m_spawner;

    public override void OnEnable() {
        m_needHealthbar = false;
        base.OnEnable();
        m_needAutoRepath = true;
        m_aiBehavior = new AnimalBehavior();
        m_aiBehavior.Init(this);
        Think();

        if (GetComponent<Pathfinding.RVO.RVOController>() != null) {
            // A random priority between 0.1 and 1 makes animals yield to each other unevenly in
            // RVO avoidance.
            GetComponent<Pathfinding.RVO.RVOController>().priority = Random.Range(0.1f, 1.0f);
        }

        Game.instance.AddAnimal(this);
    }

    void OnDisable() {
        Game.instance.RemoveAnimal(this);
    }

    public override Vector3 speed {
        get {
            return m_navAI.velocity;
        }
    }

    public NavAI richAI {
        get {
            return m_navAI;
        }
    }

    public MapCell cell {
        get {
            return m_spawner.cell;
        }
    }

    public AnimalType animalType {
        get {
            return m_animalType;
        }
    }

    protected override void Think() {
        Vector3 sc = MyCamera.instance.camera.WorldToViewportPoint(transform.position);
        // A position whose viewport X and Y both lie in 0..1 counts as on screen.
        if (sc.x >= 0 && sc.x <= 1 && sc.y >= 0 && sc.y <= 1) {
            RemoveCondition(Conditions.ANIMAL_NOT_VISIBLE);
            AddCondition(Conditions.ANIMAL_VISIBLE);

        } else {
            RemoveCondition(Conditions.ANIMAL_VISIBLE);
            AddCondition(Conditions.ANIMAL_NOT_VISIBLE);
        }
        base.Think();
    }

    bool m_needUpdate = true;

    protected override void Update() {
        // While false, the animal skips thinking and behavior updates entirely.
        if (!m_needUpdate)
            return;
        base.Update();
    }

    public override void TakeDamage(DamageData damageData) {
        // Hits on an animal that is already dead are ignored, so it is removed from its spawner
        // only once.
        if (dead) {
            return;
        }
        Die();
        m_spawner.RemoveAnimal(this);
    }

    public void SetSpawner(WildAnimalSpawner spawner) {
        m_spawner = spawner;
    }

    public void PlayWalkAnim(bool val) {
    }

    public void PlayEatAnim() {
        m_animator.PlayAnim(AgentAnimationType.EAT, 0f, 1f, 0.25f);
    }

    public void PlayGoToSleepAnim() {
        m_animator.PlayAnim(AgentAnimationType.GO_TO_SLEEP, 0f, 1f, 0.25f);
    }

    public void PlaySleepAnim() {
        m_animator.PlayAnim(AgentAnimationType.SLEEP, 0f, 1f, 0.25f);
    }

    public virtual Vector3 GetRandomPoint() {
        return m_spawner.GetRandomPoint();
    }

    public float RotateTowardsAim(Vector3 aim) {
        // Turns by the angle times 10 times deltaTime degrees each frame and returns the angle
        // measured before turning. For example, at 60 fps an angle of 30 turns 30 * 10 / 60 = 5
        // degrees.
        Vector3 currentForwardVector = transform.TransformVector(Vector3.forward);
        float angle = HandyFunctions.AngleBetweenVector3(aim, currentForwardVector);
        transform.Rotate(new Vector3(0, 1, 0), angle * Time.deltaTime * 10);
        return angle;
    }

}
