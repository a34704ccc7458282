/*
 * Component wrapper around a WalkableChangerNoMono: it forwards distance mode, radius and flag and
 * queues walkability changes at this object's position, or their restore, for the next static
 * batch. Destroying it marks the changer so later changes paint nothing.
 */
using UnityEngine;

public class WalkableChangerMono : MonoBehaviour
{
	private bool changeOnStart = false;

	private WalkableChangerNoMono m_changer = new WalkableChangerNoMono();

	public bool useGridDistance
	{
		get { return m_changer.useGridDistance; }
		set { m_changer.useGridDistance = value; }
	}
	public int radius
	{
		get { return m_changer.radius; }
		set { m_changer.radius = value; }
	}
	public bool flag
	{
		get { return m_changer.flag; }
	}

	private void Start()
	{
		if (changeOnStart)
		{
			ChangeWalkable(false);
		}
	}

	private void OnDestroy()
	{
		m_changer.destroyed = true;
	}

	public void ResetoreWalkable()
	{
		m_changer.RestoreWalkableWithNextBatch();
	}

	public void ChangeWalkable(bool _flag)
	{
		m_changer.position = transform.position;
		m_changer.ChangeWalkableWithNextBatch(_flag);
	}
}
