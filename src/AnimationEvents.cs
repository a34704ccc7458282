/*
 * Receives animation events from GPU-instanced crowd animations and forwards each to gameplay code
 * on the unit that owns the instance. Every handler except CreateTrollHitFX takes the parent of
 * the instance transform and looks up an Agent, WorkerAgent or WildAnimal component on it, so each
 * instance must sit directly under its unit. The float, int and string event parameters are
 * ignored. Init must run before anything reads the static instance, since nothing else sets it.
 */
using UnityEngine;
using GPUInstancer.CrowdAnimations;

public class AnimationEvents : MonoBehaviour
{
    static AnimationEvents m_instance;

    public void Init()
    {
        m_instance = this;
    }

    public static AnimationEvents instance
    {
        get
        {
            return m_instance;
        }
    }

    public void ShotArrow(GPUICrowdPrefab crowdInstance, float floatParam, int intParam, string stringParam)
    {
        Agent agent = crowdInstance.GetInstanceTransform().parent.GetComponent<Agent>();
        // The event alone does not fire a shot: the arrow is released only while the animator's
        // m_canShotArrow flag is on.
        if(agent.animator.m_canShotArrow)
            agent.ShotArrow();
    }

    public void EndRangedAttack(GPUICrowdPrefab crowdInstance, float floatParam, int intParam, string stringParam)
    {
        Agent agent = crowdInstance.GetInstanceTransform().parent.GetComponent<Agent>();
        agent.EndRangedAttack();
    }

    public void DoMeleeDamage(GPUICrowdPrefab crowdInstance, float floatParam, int intParam, string stringParam)
    {
        Agent agent = crowdInstance.GetInstanceTransform().parent.GetComponent<Agent>();
        agent.DoMeleeDamage();
    }

    public void DoSplashMeleeDamage(GPUICrowdPrefab crowdInstance, float floatParam, int intParam, string stringParam)
    {
        Agent agent = crowdInstance.GetInstanceTransform().parent.GetComponent<Agent>();
        agent.DoMeleeDamage();
    }

    public void CreateTrollHitFX(GPUICrowdPrefab crowdInstance, float floatParam, int intParam, string stringParam)
    {
        // Uses the crowd prefab's own transform instead of the parent unit, placing the effect one
        // unit in front of it.
        FXManager.instance.CreateFX(FX_TYPE.TROLL_HIT, crowdInstance.transform.position + crowdInstance.transform.forward);
    }

    public void EndMeleeAttack(GPUICrowdPrefab crowdInstance, float floatParam, int intParam, string stringParam)
    {
        Agent agent = crowdInstance.GetInstanceTransform().parent.GetComponent<Agent>();
        agent.EndMeleeAttack();
    }

    public void ChopTree(GPUICrowdPrefab crowdInstance, float floatParam, int intParam, string stringParam)
    {
        WorkerAgent agent = crowdInstance.GetInstanceTransform().parent.GetComponent<WorkerAgent>();
        // Tree chopping and the two tool sounds look for WorkerAgent, so these events only work on
        // worker units.
        agent.ChopTree();
    }

    public void WorkerHammerHit(GPUICrowdPrefab crowdInstance, float floatParam, int intParam, string stringParam)
    {
        WorkerAgent agent = crowdInstance.GetInstanceTransform().parent.GetComponent<WorkerAgent>();
        agent.PlayHammerHitSFX();
    }

    public void WorkerPickaxeHit(GPUICrowdPrefab crowdInstance, float floatParam, int intParam, string stringParam)
    {
        WorkerAgent agent = crowdInstance.GetInstanceTransform().parent.GetComponent<WorkerAgent>();
        agent.PlayPickaxeHitSFX();
    }

    public void AnimalGoToSleepAndAnim(GPUICrowdPrefab crowdInstance, float floatParam, int intParam, string stringParam)
    {
        WildAnimal wildAnimal = crowdInstance.GetInstanceTransform().parent.GetComponent<WildAnimal>();
        wildAnimal.PlaySleepAnim();
    }
}
