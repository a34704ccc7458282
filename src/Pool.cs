/*
 * Keeps inactive copies of one prefab under this object and hands them out, making ten more
 * whenever none are free. Every instance stays in m_list, m_available queues the inactive ones and
 * m_created lists the ones handed out. ReturnToPool puts an instance back at the front of the
 * queue, so the most recently returned object is reused first.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pool : MonoBehaviour
{
	List<GameObject> m_list = new List<GameObject>();
	LinkedList<GameObject> m_available = new LinkedList<GameObject>();
	List<GameObject> m_created = new List<GameObject>();
	public GameObject m_prefab;
	public int m_startCount;

	private int creations;
	void Start()
    {
		for (int i = 0; i < m_startCount; i++)
		{
			CreateOne();
		}
    }

	GameObject CreateOne()
	{
		creations++;
		var obj = Instantiate(m_prefab, transform);
		obj.AddComponent<ObjectInPool>().Init(this);
		m_list.Add(obj);
		obj.SetActive(false);
		m_available.AddLast(obj);
		return obj;
	}

	public GameObject CreateObject()
	{
		if (m_available.Count > 0)
		{
			var obj = m_available.First.Value;
			m_available.RemoveFirst();
			m_created.Add(obj);
			obj.SetActive(true);
			return obj;
		} else
		{
			for (int i = 0; i < 10; i++)
			{
				CreateOne();
			}
			// The ten new instances make the queue non-empty, so this recursion ends after one
			// step.
			return CreateObject();
		}
	}

	public List<GameObject> created
	{
		get { return m_created; }
	}

	public void HideAll()
	{
		m_available.Clear();
		m_created.Clear();
		// Both lists were just cleared, so every instance, whether handed out or not, is
		// deactivated and queued again.
		for (int i = 0; i < m_list.Count; i++)
		{
			var obj = m_list[i];
			ReturnToPool(obj);
		}
	}

	public void ReturnToPool(GameObject obj)
	{
		if (obj!=null && !m_available.Contains(obj))
		{
			obj.SetActive(false);
			m_created.Remove(obj);
			m_available.AddFirst(obj);
		}
	}

	public void DestroyAll()
	{
		HideAll();
		m_available.Clear();

		foreach (var obj in m_list)
		{
			Destroy(obj);
		}
		m_list.Clear();
	}
}
