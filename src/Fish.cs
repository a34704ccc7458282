/*
 * A fish that wanders around its FishSpawn by steering toward a target on a small circle ahead of
 * it. Each frame it swims toward the current target and then picks the next one from the wander
 * angle. The angle drifts at random inside the spawn's borders and is turned back toward the spawn
 * outside them. Init must run before Update, because Update reads the spawner.
 */
using UnityEngine;

public class Fish : MonoBehaviour
{
	float m_circleDistance = 1.0f;
	float m_circleRadius = 0.1f;
	float m_wanderAngle = 0.1f;
	float m_speed = 0.3f;
	Vector3 m_displacement = Vector3.zero;
	Vector3 m_circleCenter = Vector3.zero;
	Vector3 m_pointInCircle = new Vector3(float.NaN, 0f, float.NaN);
	private FishSpawn m_spawner;
	private float m_yPos;
	void Start()
	{
	}
	public void Init(FishSpawn spawner)
	{
		m_spawner = spawner;
		// Depth is random between -1 and 0 in the spawner's local space.
		m_yPos = UnityEngine.Random.Range(-1.0f, 0);
		var pos = transform.localPosition;
		pos.y = m_yPos;
		transform.localPosition = pos;
	}

	// Update is called once per frame
	void Update()
	{

		var circleDir = m_pointInCircle - transform.position;
		transform.position += circleDir.normalized * m_speed * Time.deltaTime;
		transform.LookAt(m_pointInCircle);
		m_circleCenter = transform.position + transform.forward * m_circleDistance;

		m_displacement = Vector3.forward * m_circleRadius;
		m_displacement = RotateVector(m_displacement, m_wanderAngle);

		m_pointInCircle = m_circleCenter + m_displacement;
		var pos1 = transform.position;
		pos1.y = m_spawner.transform.position.y;
		var dir = m_spawner.transform.position - pos1;
		var angle = HandyFunctions.AngleBetweenVector3(m_displacement, transform.forward);
		if (!m_spawner.IsFishInBorders(this))
		{
			if (!IsFishLookAnSpawn())
			{
				var sign = Mathf.Sign(angle);
				// Between 170 and 180 degrees the turn direction is pinned to 1, so the wander
				// angle always decreases there.
				if(Mathf.Abs(angle) > 170 && Mathf.Abs(angle) < 180)
				{
					sign = 1;
				}
				// Outside the borders and not facing the spawn, the angle moves 0.1 rad per frame
				// against the sign of the measured angle.
				m_wanderAngle += 0.1f * -sign;
			}
		}
		else
			m_wanderAngle += (UnityEngine.Random.value * 0.5f - 0.25f);
	}
	bool IsFishLookAnSpawn()
	{
		var pos1 = transform.position;
		pos1.y = m_spawner.transform.position.y;
		float angle = HandyFunctions.AngleBetweenVector3(m_spawner.transform.position - pos1, transform.forward);
		// Counts as facing when within 80 degrees of the horizontal direction to the spawn center.
		return Mathf.Abs(angle) < 80;
	}
	void OnDrawGizmos()
	{
	}
	/// <summary>
	/// Sets x and z from the angle in radians and keeps y, so the result points at an absolute
	/// angle instead of being turned from its input; length 0.1 at angle 0 gives (0.1, y, 0).
	/// </summary>
	Vector3 RotateVector(Vector3 vector, float angle)
	{
		float len = vector.magnitude;
		vector.x = Mathf.Cos(angle) * len;
		vector.z = Mathf.Sin(angle) * len;
		return vector;
	}
}
