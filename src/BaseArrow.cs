/*
 * Flies a projectile in two phases. For the first noPhysicsTime seconds, FixedUpdate moves it by
 * hand under gravity with the collider off. Then UpdateFlyight adds a Rigidbody that inherits the
 * current velocity and enables the collider. Until the arrow hits, it is turned to face its
 * velocity. Init must run before the first Update, because it fetches the collider and registers
 * the arrow with Game; OnDestroy unregisters it.
 */
using UnityEngine;

public class BaseArrow : Projectile
{
    [Space(10)]

    [SerializeField]
    protected TrailRenderer m_trail;

    [SerializeField]
    protected AudioSource m_audioSource;

    [SerializeField]
    Transform m_rotateToSpeed;

    [SerializeField]
    bool m_physicsEnabled = false;

    protected Rigidbody m_rigidBody;
    protected DamageData m_damageData;
    protected SphereCollider m_collider;

    protected bool m_dead;
    /// <summary>
    /// Once set, m_life counts down in Update and the object is destroyed when it reaches zero.
    /// </summary>
    protected bool m_inDestroy;

    float m_noPhysicsTime = 0f;
    float m_maxNoPhysicsTime = 0f;
    Vector3 m_speed;

    protected Vector3 m_prevEulers;

    [SerializeField]
    protected Factions m_faction = Factions.NEUTRALS;

    protected Agent m_attacker;
    protected float m_life = 10f;
    protected bool m_needHitFX;

    protected MeshRenderer[] m_meshes;

    bool m_usePhysicsFlight = true;

    void Start()
    {
        m_meshes = GetComponentsInChildren<MeshRenderer>();
    }

    protected virtual void Update()
    {
        if(m_inDestroy)
        {
            m_life -= Time.deltaTime;
            if(m_life <= 0f)
            {
                Die();
                return;
            }
        }

        UpdateFlyight();

        // m_noPhysicsTime keeps falling after physics starts, so an arrow that never hits is
        // marked 6 seconds later and destroyed m_life seconds after that. With noPhysicsTime 0.5
        // and the default m_life, that is at 6.5 s and 16.5 s.
        if(m_noPhysicsTime < -6f && !m_inDestroy)
        {
            m_inDestroy = true;
        }
    }

    protected virtual void Die()
    {
        Destroy(gameObject);
    }

    protected virtual void UpdateFlyight()
    {
        m_noPhysicsTime -= Time.deltaTime;

        //arrow rotation
        if (!m_dead)
        {
            if (m_rigidBody)
            {
                m_rotateToSpeed.forward = m_rigidBody.velocity;
            }
            else
            {
                m_rotateToSpeed.forward = m_speed;
            }
        }

        if(m_noPhysicsTime < 0f && !m_physicsEnabled)
        {
            CreateRigidBody();
        }
    }

    protected void CreateRigidBody()
    {
        m_physicsEnabled = true;

        m_collider.enabled = true;

        m_rigidBody = gameObject.AddComponent<Rigidbody>();
        // The Rigidbody starts with the velocity reached during manual flight, so the trajectory
        // continues without a jump.
        m_rigidBody.velocity = m_speed;
        m_rigidBody.interpolation = RigidbodyInterpolation.Interpolate;
    }

    protected virtual void FixedUpdate()
    {
        if(!m_physicsEnabled)
        {
            // Velocity is updated before position each physics step, using the same gravity the
            // Rigidbody will later use.
            m_speed += Physics.gravity * Time.fixedDeltaTime;
            transform.position += m_speed * Time.fixedDeltaTime;
        }

        // Rotation is saved only before a hit, so Arrow can restore the pre-impact orientation.
        if(!m_dead)
            m_prevEulers = transform.eulerAngles;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if(Game.instance)
            Game.instance.RemoveArrow(this);

        if(m_trail != null)
        {
            // The trail may have been detached on hit, so its object is destroyed separately here.
            if(((Component)m_trail).gameObject != null)
            {
                Destroy(((Component)m_trail).gameObject);
                m_trail = null;
            }            
        }
    }

    public virtual void Init(Agent attacker, Vector3 targetPos, Factions _faction, float noPhysicsTime, Vector3 speed)
    {
        m_attacker = attacker;
        m_damageData = new DamageData(attacker, m_damageDataSO);

        m_faction = _faction;

        m_maxNoPhysicsTime = noPhysicsTime;
        m_noPhysicsTime = noPhysicsTime;

        m_speed = speed;

        float flyightDistance = HandyFunctions.Distance2BetweenVector3(targetPos, transform.position);

        float flyightTime = flyightDistance / HandyFunctions.XYZtoXY(m_speed).magnitude;

        m_collider = GetComponent<SphereCollider>();
        m_collider.enabled = false;

        Game.instance.AddArrow(this);
    }

    protected void DieNextFrame()
    {
        // Zero life makes the next Update call Die.
        m_inDestroy = true;
        m_life = 0f;
    }

    public Factions faction
    {
        get
        {
            return m_faction;
        }
    }
}
