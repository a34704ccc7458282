/*
 * Shows one randomly chosen child: children are collected on enable, and Start or pressing V
 * deactivates every listed object and reactivates one picked at random.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnableRandomChild : MonoBehaviour
{
    void OnEnable()
    {
        for (int i = 0; i < this.transform.childCount; i++)
        {
            m_objs.Add(this.transform.GetChild(i).gameObject);
        }
    }

    void Start()
    {
        EnableRandomObj();
    }

    void EnableRandomObj()
    {
        if (m_objs.Count > 0)
        {
            foreach (GameObject obj in m_objs)
            {
                obj.SetActive(false);
            }
            // The int overload excludes the upper bound, so index runs from 0 to Count - 1.
            int index = Random.Range(0, m_objs.Count);
            m_objs[index].SetActive(true);
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.V))
        {
            EnableRandomObj();
        }
    }

    public List<GameObject> m_objs;
}
