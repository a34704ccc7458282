/*
 * Catapult stone that resolves its first collision as an impact. It damages a hit building, deals
 * falloff area damage to nearby orc agents, plays the hit sound and effect, chops trees in the
 * same radius and destroys itself. SetCatapult must be called before impact, because the damage
 * source and radius come from that Catapult.
 */
using System.Collections.Generic;
using UnityEngine;

public class CatapultaShell : Shell
{
	[Space(10)]
	[SerializeField] private SimpleAudioEvent m_hitSFX;
	[SerializeField] private TrailDestroyer m_trailDestroyer;
	
	private bool m_doDamage;

	private Catapult m_catapult;

	protected void Update()
	{
		if ( !m_doDamage )
		{
			Vector3 nextPos = transform.position;
			if ( Vector3.Distance( nextPos, pos ) > 0.1f )
			{
				prevPos = pos;
				pos = nextPos;
			}
		}
	}

	private void OnCollisionEnter( Collision collider )
	{
		if ( m_doDamage )
			return;
		// Set first, so further contacts reported by Unity are ignored and the impact resolves
		// once.
		m_doDamage = true;
		var dmg = new DamageData( m_catapult, m_damageDataSO );

		if ( collider.gameObject.layer == Consts.LAYER_BUILDINGS_COLLISIONS_INT )
		{
			BaseBuilding building = collider.gameObject.GetComponentInParent<BaseBuilding>();
			if ( building != null )
			{
				building.TakeDamage( dmg );
			}			
		}

		float damageRadius = m_catapult.damageRadius;
		Vector3 pos = transform.position;
		List<Agent> agents = Game.instance.GetAgentsInRadius2(pos, damageRadius, Factions.ORCS, true, true, false);
		// Only the first agent found is reported to the catapult.
		if(agents.Count > 0)
		m_catapult.OnArrowDoDamage(agents[0]);

		foreach (var agent in agents)
		{
			// this.pos is the last tracked flight position, while the local pos is the current
			// transform position used as the damage origin.
			Vector3 dir = agent.position - this.pos;
			float dist = dir.magnitude;
			dir.y = 0;
			dir.Normalize( );
			// Setting y to 1 after normalizing adds an upward part to the knockback direction.
			dir.y = 1;

			dmg.SetPosition( pos );
			dmg.SetDamageDirrection( dir );
			// Linear falloff: with a radius of 4, an agent 1 unit away gets 0.75 and one at the
			// edge gets 0.
			dmg.SetDamageModifier( 1 - dist / damageRadius );
			agent.TakeDamage( dmg );
		}
		AudioEventsManager.instance.PlaySFXInWorld( transform.position, m_hitSFX );

		FXManager.instance.CreateFX( FX_TYPE.CATAPULT_HIT, transform.position ).transform.forward = prevPos - this.pos;

		m_trailDestroyer.enabled = true;
		// Unity defers Destroy to the end of the frame, so the tree chopping below still runs.
		Destroy( gameObject );

		DestroyTrees(this.pos, m_catapult .damageRadius);
	}

	public void SetCatapult(Catapult catapult)
	{
		m_catapult = catapult;
	}
}
