/*
 * Siege unit base: an Agent that moves on the terrain graph. Crew Agents seated in
 * SiegeAgentPlaces operate it, and a follow formation kept two units behind it escorts it. Seating
 * goes through LockAgentInPlace and leaving through FreeAgentPlace. When the last seat empties,
 * the siege gains SIEGE_CANT_MOVE and stops tracking enemies. Update turns the wheels by the
 * distance travelled. Think creates and moves the formation before the base think. Die releases
 * crew and escorts and breaks the model into physics debris.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SiegeBase : Agent
{
    #region Fields
    [SerializeField] private List<SiegeAgentPlace> m_places = new List<SiegeAgentPlace>();
    [SerializeField] protected List<Agent> m_initialAgents = new List<Agent>();

    [SerializeField] private List<Transform> m_wheels1 = default;
    [SerializeField] private List<Transform> m_wheels2 = default;

    [Space(10)]
    [SerializeField] private float m_wheels1Radius = .25f;
    [SerializeField] private float m_wheels2Radius = .2f;

    [SerializeField] List<GameObject> m_parts = new List<GameObject>();
    [SerializeField] private float m_partsPushForce = 100;
    [SerializeField] private Vector3 m_partsPushOffset = Vector3.zero;

    [SerializeField] protected bool m_chopTreesInRadius = true;
    [SerializeField] protected float m_chopTreesRadius = 3;
    [SerializeField] protected Vector3 m_shopTreesPosition = Vector3.zero;

	[SerializeField] protected int m_nearTreeTagPenalty = 0;

    /// <summary>
    /// Wheel circumferences, computed on enable from the two radii.
    /// </summary>
    float l1, l2;
	Vector3 prevPos;
	Vector3 deltaPos;

	/// <summary>
	/// Capacity used when the formation is first created; changing it afterwards does not resize an
	/// existing formation.
	/// </summary>
	private int m_maxAgentsInFormation = 12;
	private Vector3 m_lastFormationTarget = Vector3.zero;

	protected Formation m_followFormation;
    #endregion

    public override void OnEnable()
	{
		// Set ahead of base.OnEnable, so the base setup runs with the terrain graph already
		// chosen.
		m_mainGraphType = GameGraphType.TERRAIN_GRAPH;
		base.OnEnable();

		m_isSiegeBase = true;

		m_useOnWallPath = false;

		l1 = 2 * m_wheels1Radius * Mathf.PI;
        l2 = 2 * m_wheels2Radius * Mathf.PI;
        // Seeds the previous position so the first Update does not spin the wheels for the
        // distance from the origin.
        prevPos = position;

        AddCondition(Conditions.SIEGE_NEED_AGENT_IN_PLACE);
		ThinkOnNextFrame( );
    }

	public override void Init()
	{
		base.Init();
		m_useOnWallPath = false;

		foreach ( var agent in m_initialAgents)
		{
			// Each initial agent takes the seat nearest to it, so Init expects at least one place
			// in m_places.
			SiegeAgentPlace place = GetClosestPlace(agent.position);
			place.SetAgent(agent);
			LockAgentInPlace(place, agent);
		}


		m_aiBehavior = new BaseSiegeBehavior();
		m_aiBehavior.Init(this);
		RemoveCondition(Conditions.ATTACK_IF_ENEMIES_IN_AGRO_RADIUS);

		m_seeker.tagPenalties[4] = m_nearTreeTagPenalty;


		var agents = GetComponents< TagChangerMono >();
		foreach( var a in agents )
			a.radius += 3;
	}

	protected override void Update()
	{
		base.Update();

        deltaPos = position - prevPos;
        float distanceMoved = deltaPos.magnitude;
        prevPos = position;

        // One full turn equals one circumference. For example, a radius of 0.25 gives l1 ≈ 1.571,
        // so moving 0.1 turns the wheel about −22.9°.
        float wheeAngel1 = -distanceMoved / l1 * 360;
        float wheeAngel2 = -distanceMoved / l2 * 360;

        foreach (var wheel in m_wheels1)
        {
            wheel.Rotate(Vector3.forward, wheeAngel1);
        }
        
        foreach (var wheel in m_wheels2)
        {
            wheel.Rotate(Vector3.forward, wheeAngel2);
        }
    }

	protected override void Think()
	{
		// Formation work runs before the base think, so the formation already exists and has its
		// target when the base logic runs.
		SiegeBaseThink();
		base.Think();
	}

	protected void SiegeBaseThink()
	{
		// The formation is created lazily on the first think while alive, so canAddLinkedAgent,
		// SetFormationSize and AddAgentToFormation need a think to have run first.
		if (m_followFormation == null && !dead)
		{
			CreateFormation(m_maxAgentsInFormation);
		}
		MoveFormation();
	}

	protected void ChopTreesInRadius()
	{
		if ( dead )
			return;

		if (m_chopTreesInRadius)
		{
			// Trees are found around the offset point but felled away from the siege centre, with
			// the direction turned 45° around the vertical axis.
			List<Tree2> trees = TreesGenerator.instance.GetTreesInRadius( transform.TransformPoint( m_shopTreesPosition ), false, m_chopTreesRadius);
			foreach (var t in trees)
			{
                Vector3 dir = (t.position - position).normalized;
                t.Chop(Quaternion.AngleAxis(-45, Vector3.up) * dir, true);
			}
		}
	}

	protected override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();


		Gizmos.color = Color.white;
		Gizmos.DrawWireSphere(new Vector3(0, m_wheels1Radius, 1), m_wheels1Radius);
		Gizmos.DrawWireSphere(new Vector3(0, m_wheels2Radius, -.8f), m_wheels2Radius);

		if ( m_chopTreesInRadius )
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere( transform.TransformPoint( m_shopTreesPosition ), m_chopTreesRadius );
		}
	}

	public void CreateFormation(int agentsCount)
	{
		// The formation starts empty, two units behind the siege. It moves 25% faster than the
		// siege's max speed and aims at the siege's transform.
		m_followFormation = FormationManager.instance.CreateFormation(agentsCount, position - forward * 2, false);
		m_followFormation.canBeFollowedByAgents = true;
		m_followFormation.useSmallTeleportation = false;
		m_followFormation.InitAgents(new List<Agent>(), false);
		m_followFormation.SetSpeed(m_navAI.maxSpeed * 1.25f);
		m_followFormation.SetAimTransform(transform);
		m_followFormation.SetSize(4, 3);
		m_followFormation.SetMaxAgentsCount(agentsCount);
	}

    private SiegeAgentPlace GetClosestPlace(Vector3 pos)
    {
        SiegeAgentPlace place = null;
        foreach (var p in m_places)
        {
            // Linear scan in which ties keep the earlier place; an empty list returns null.
            if (place == null || Vector3.Distance(p.position, pos) < Vector3.Distance(place.position, pos))
            {
                place = p;
            }
        }
        return place;
    }

    public void KillHelperAgents(bool onlyOne = false)
    {
        foreach (var place in m_places)
        {
            if (place.agent != null)
            {
                // God mode is cleared first so that damage equal to max health can kill the agent.
                place.agent.godMode = false;
                place.agent.TakeDamage(new DamageData(place.agent.maxHealth));
                // With onlyOne set, the loop stops after the first occupied place.
                if (onlyOne)
                    break;
            }
        }
    }

	protected override void Die()
	{
		// Release ref
		if (enemy is BaseBuilding)
			(enemy as BaseBuilding).siegeMoveToSegment = null;

		base.Die();
		// Crew and escorts are released only after the base death has run.
		ReleaseAgents();
		if (m_followFormation != null)
			m_followFormation.m_needDestroy = true;
		foreach (GameObject part in m_parts )
		{

			// Each part must carry a Collider component. It is re-enabled, moved to the debris
			// layer and given a non-kinematic Rigidbody so physics takes over.
			part.GetComponent<Collider>().enabled = true;
			part.layer = Consts.LAYER_DEBRIS_INT;
			Rigidbody rb = part.AddComponent<Rigidbody>();
			rb.isKinematic = false;
			rb.interpolation = RigidbodyInterpolation.Interpolate;
			// Debris is pushed outward from the centre with a small random spread; the force
			// position is the offset taken as a local point on the part.
			rb.AddForceAtPosition(Vector3.Normalize(part.transform.position - transform.position + UnityEngine.Random.insideUnitSphere * 0.25f) * m_partsPushForce, part.transform.TransformPoint(m_partsPushOffset));

		}
	}

    public void ReleaseAgents()
	{
		foreach (var p in m_places )
		{
			if (p.agent)
			{
				p.agent.ResetSiege();
				// ResetSiege runs before the seat is freed, so the agent is already detached when
				// its conditions are restored.
				FreeAgentPlace(p.agent);
			}
		}


        if (m_followFormation != null)
        {
            // Iterates a copy, so the loop is unaffected if ResetSiege changes the formation's
            // agent list.
            foreach (var p in new List<Agent>(m_followFormation.agents))
            {
                p.ResetSiege();
            }
        }
    }
  
	public void OccupyAgentPlace (SiegeAgentPlace place , Agent agent)
	{
		// Only records the agent in the seat; seating and condition changes need LockAgentInPlace.
		place.SetAgent(agent);
	}

	public void LockAgentInPlace( SiegeAgentPlace place, Agent agent )
	{
		// Parenting the agent to the place carries it along with the siege. A single seated agent
		// lets the siege move and update enemies, while the agent stops its own enemy search,
		// aggro and building search.
		agent.SetSiege( this );
		agent.transform.SetParent( place.transform );
		RemoveCondition(Conditions.SIEGE_CANT_MOVE);
		AddCondition( Conditions.CAN_UPDATE_CLOSEST_ENEMIES );

		agent.AddCondition(Conditions.NEAR_SIEGE);
		agent.RemoveCondition( Conditions.CAN_UPDATE_CLOSEST_ENEMIES );
		agent.RemoveCondition(Conditions.ATTACK_IF_ENEMIES_IN_AGRO_RADIUS);
		agent.RemoveCondition(Conditions.CAN_SEARCH_FOR_CLOSEST_BUILDING);
	}

	public virtual void FreeAgentPlace(Agent agent)
	{
		agent.RemoveCondition(Conditions.NEAR_SIEGE);
		agent.RemoveCondition(Conditions.MOVE_NEAR_SIEGE);
		agent.RemoveCondition(Conditions.STAND_NEAR_SIEGE);
		agent.transform.SetParent(null);
		// Finds the seat holding this agent; finding none is allowed.
		SiegeAgentPlace place = m_places.Find(x => x.HaveAgent(agent));
		if (place != null)
		{
			place.ResetAgent();
		}
		// With the last crew gone, the siege is stuck and drops its enemy unless it stands by a
		// wall.
		if (!HaveAgentInPlace())
		{
			AddCondition(Conditions.SIEGE_CANT_MOVE);
			if (!HaveCondition(Conditions.SIEGE_STAND_NEAR_WALL))
				ResetEnemyObject();

			RemoveCondition(Conditions.CAN_UPDATE_CLOSEST_ENEMIES);
			RemoveCondition(Conditions.ENEMY_IN_ATTACK_RADIUS);
		}
		// Restores the agent's own targeting conditions that LockAgentInPlace removed.
		agent.AddCondition(Conditions.CAN_UPDATE_CLOSEST_ENEMIES);
		agent.AddCondition(Conditions.ATTACK_IF_ENEMIES_IN_AGRO_RADIUS);
		agent.AddCondition(Conditions.CAN_SEARCH_FOR_CLOSEST_BUILDING);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		StopAllCoroutines();
	}

	public SiegeAgentPlace GetFreeAgentPlace()
    {
        foreach(var p in m_places)
        {
            if (p.isFree)
                return p;
        }
        return null;
    }

    private bool HaveFreePlace()
    {
        foreach (var p in m_places)
        {
            if (p.isFree)
                return true;
        }
        return false;
    }
    private bool HaveAgentInPlace()
	{
		foreach( var p in m_places )
		{
			if ( !p.isFree )
				return true;
		}
		return false;
	}

	/// <summary>
	/// Needs the formation to exist.
	/// </summary>
	public bool canAddLinkedAgent { get { return m_followFormation.canAddAgent; } }
	/// <summary>
	/// True only while the siege still wants crew and at least one seat is free.
	/// </summary>
	public bool needAgentInPlace { get { return HaveCondition(Conditions.SIEGE_NEED_AGENT_IN_PLACE) && HaveFreePlace(); } }
	public bool haveLinkedAgentFormation { get { return m_followFormation != null; } }
	public Formation linkedAgentFormation { get { return m_followFormation; } }
	public int linkedAgentCount { get { return m_followFormation == null ? 0 : m_followFormation.agentsCount; } }
    public bool siegeNearWallAndGraphUpdate { get { return HaveCondition(Conditions.SIEGE_STAND_NEAR_WALL) && HaveCondition(Conditions.SIEGE_GRAPH_UPDATED); } }

    public void AddAgentToFormation(Agent agent)
	{
        // Adding an agent that is already in the formation is ignored.
        if (m_followFormation.HaveAgent(agent))
            return;
        agent.AddCondition(Conditions.AGENT_LINKED_TO_SIEGE);
		agent.SetFormation( m_followFormation );
		m_followFormation.AddAgent( agent );
		agent.SetSiege(this);
	}

	public void SetFormationSize(int columns, int rows)
	{
		m_followFormation.SetSize(columns, rows);
	}

	public void SetMaxAgentsInFormation(int agentsCount)
	{
		m_maxAgentsInFormation = agentsCount;
	}

	public void MoveFormation()
	{
		if ( m_followFormation != null )
		{
			Vector3 pos = position - forward * 2;
			// Retargets the formation only when the point behind the siege has moved past the
			// threshold, which avoids a SetTarget call on every think. The aim direction is still
			// updated on every call.
			if( Vector3.Distance( m_lastFormationTarget, pos ) > MAX_THINK_TIME )
			{
				m_lastFormationTarget = pos;
				m_followFormation.SetTarget( m_lastFormationTarget, false );
			}
			m_followFormation.aimDirection = forward;
		}
	}

	public override bool NeedAgrToAttakingEnemyWhileAttackBuilding()
	{
		return false;
	}
}
