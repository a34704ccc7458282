/*
 * Ballista bolt that turns to face along its velocity while flying, damages each enemy or building
 * Agent it passes through once, and sticks into the floor or a building collision on contact.
 * Shell's pos and prevPos track the flight direction until the first damaging hit. On sticking,
 * the collider and Rigidbody are removed, the bolt is parented to what it hit, and Remove destroys
 * it after m_timeToDestroy seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BallistaShell : Shell
{
	[SerializeField] private float m_timeToDestroy = 1;
	[SerializeField] private SimpleAudioEvent m_hitSFX;
	[SerializeField] private TrailDestroyer m_trailDestroyer;

	private Rigidbody m_rigBody;

	/// <summary>
	/// Agents this bolt has already damaged, so passing through several colliders of one Agent
	/// deals damage only once.
	/// </summary>
	List<Agent> m_damagedAgent = new List<Agent>();

	private bool m_doDamage;
	private bool m_stack;

	protected override void OnEnable()
	{
		base.OnEnable();
		m_rigBody = GetComponent<Rigidbody>( );
	}

	protected void Update()
	{
		// Once the bolt has stuck, the Rigidbody is destroyed, so this guard also stops velocity
		// being read from a removed component.
		if ( !m_stack )
			transform.forward = m_rigBody.velocity.normalized;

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

	protected override void OnDestroy()
	{
		base.OnDestroy();
		StopAllCoroutines();
	}

	private void OnTriggerEnter(Collider other)
	{
		if ( m_stack )
			return;
		
		if ( other.gameObject.layer == Consts.LAYER_ENEMY_INT || other.gameObject.layer == Consts.LAYER_BUILDINGS_COLLISIONS_INT )
		{
			// The first damaging hit freezes pos and prevPos at their last tracked values.
			m_doDamage = true;
			Agent agent = other.gameObject.GetComponent<Agent>();
			if ( agent == null )
				agent = other.gameObject.GetComponentInParent<Agent>();

			if ( agent != null && !m_damagedAgent.Contains( agent ) )
			{
				var dmg = new DamageData( null, m_damageDataSO );
				if ( agent )
				{
					agent.TakeDamage( dmg );
					m_damagedAgent.Add( agent );
				}
			}
		}
		// The building collision layer matches both branches, so a building hit both deals damage
		// and sticks the bolt.
		if ( other.gameObject.layer == Consts.LAYER_FLOOR_INT || other.gameObject.layer == Consts.LAYER_BUILDINGS_COLLISIONS_INT )
		{
			// prevPos - pos points back along the flight path, so the hit effect faces the way the
			// bolt came.
			FXManager.instance.CreateFX( FX_TYPE.BALISTA_HIT_FX, transform.position ).transform.forward = prevPos - pos;
			m_trailDestroyer.enabled = true;
			m_stack = true;
			Destroy( GetComponent<Collider>( ) );
			Destroy( m_rigBody );
			StartCoroutine( Remove( ) );
			transform.parent = other.transform;
		}

		// Plays on every trigger entry before sticking, including layers that neither damage nor
		// stick.
		if ( m_hitSFX != null )
		{
			AudioEventsManager.instance.PlaySFXInWorld( transform.position, m_hitSFX );
		}
	}


	private IEnumerator Remove()
	{
		yield return new WaitForSeconds(m_timeToDestroy);
		Destroy( gameObject );
	}


}
