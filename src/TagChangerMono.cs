/*
 * Component wrapper around a TagChangerNoMono: it forwards tag and radius and queues tag changes
 * at the object's current position, or their restore, for the next static batch. Destroying it
 * marks the changer so later changes paint nothing.
 */
using UnityEngine;

public class TagChangerMono : MonoBehaviour
{
	[SerializeField]
	private bool changeOnStart = false;

	TagChangerNoMono m_changer = new TagChangerNoMono();

	public uint newTag
	{
		get { return m_changer.newTag; }
		set { m_changer.newTag = value; }
	}

	public int radius
	{
		get { return m_changer.radius; }
		set { m_changer.radius = value; }		
	}

	public TagChangerNoMono changer
	{
		get { return m_changer; }
	}

	private void Start()
	{
		if (changeOnStart)
		{
			ChangeTag();
		}
	}

	private void OnDestroy()
	{
		m_changer.OnDestroy();
	}

	public void RestoreTag()
	{
		m_changer.RestoreTagWithNextBatch();
	}

	public void ChangeTag()
	{
		m_changer.position = transform.position;
		m_changer.ChangeTagWithNextBatch();
	}
}
