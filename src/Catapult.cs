/*
 * Siege unit that lobs a stone shell at its enemy's predicted position. DoRangeAttack fires
 * through Shot, hides the loaded stone model and records the attack time. StopAttack shows the
 * stone again. Think adds tree chopping after the base siege logic.
 */
using UnityEngine;

public class Catapult : SiegeBase
{
	[SerializeField] private float m_speed = 10;
	float m_time = 2;
    [Space(10)]
    [SerializeField] GameObject m_stone = default;
	[SerializeField] SimpleAudioEvent m_shotSFX;

	Vector3 m_enemyPosition = Vector3.zero;

	public override void DoRangeAttack()
	{
		base.DoRangeAttack( );
		Shot( );
		m_stone.SetActive(false);
		SaveAttackTime();
	}

	public override void StopAttack()
	{
		base.StopAttack( );
		m_stone.SetActive( true );
	}

	public void AttackAnim()
	{
		if (!m_useGPUI)
			m_unityAnimator.SetTrigger("attack");
	}

	private void Shot()
	{
		m_stone.SetActive(false);
		GameObject prefab = Instantiate(m_arrowPrefab);
		Rigidbody prefabRB = prefab.GetComponentInChildren<Rigidbody>();
		prefab.GetComponent<CatapultaShell>().SetCatapult(this);
		if (enemy != null)
		{
			// With no enemy, the previous target stays in m_enemyPosition and is aimed at with
			// zero velocity.
			m_enemyPosition = enemy.GetArrowTarget();
		}
		// Target moving with constant velocity
		Vector3 vel = enemy != null ? enemy.speed : Vector3.zero;
		// GetAimSpot returns the lead point and writes the flight time into m_time through its out
		// parameter.
		m_enemyPosition = HandyFunctions.GetAimSpot(m_enemyPosition, vel, m_stone.transform.position, m_speed, out m_time);

		float height_diff = m_enemyPosition.y - m_stone.transform.position.y;
		Vector3 dirNoHeight = m_enemyPosition - m_stone.transform.position;


		// Vertical launch speed that reaches height_diff after m_time seconds, from h = vy·t −
		// g·t²/2. For example, t = 2, g = 9.81 and h = 1 give vy = 9.81 + 0.5 = 10.31.
		float m_speedY = m_time * -Physics.gravity.y / 2F + height_diff / m_time;

		dirNoHeight.y = 0;
		dirNoHeight.Normalize();
		// Horizontal speed is always m_speed; only the vertical part depends on the flight time.
		dirNoHeight *= m_speed;

		dirNoHeight.y = m_speedY;
		prefabRB.velocity = dirNoHeight;


		// The shell spawns one frame's travel ahead of the stone model.
		prefab.transform.position = m_stone.transform.position + dirNoHeight * Time.deltaTime;

		m_shotSFX.Play( m_audioSource );
	}

	protected override void Die()
	{
		m_unityAnimator.enabled = false;
		base.Die();
	}

	protected override void Think( )
	{
		base.Think( );

		ChopTreesInRadius( );
	}
}
