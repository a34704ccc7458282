/*
 * Gives a house a random look once, when Init is called. Each of the four optional part groups
 * keeps one randomly chosen child, which is activated, and loses every other child. The discarded
 * children are collected across all groups and destroyed together. The component then destroys
 * itself, so Init runs once per house.
 */
using System.Collections.Generic;
using UnityEngine;

public class HouseRandomizer : MonoBehaviour
{
    [SerializeField] private GameObject m_roof;
    [SerializeField] private GameObject m_lvl1;
    [SerializeField] private GameObject m_lvl2;
    [SerializeField] private GameObject m_lvl3;

    private List<Transform> trsToDestroy = new List<Transform>();

    public void Init()
    {
        if (m_roof != null)
        {
            // The integer Random.Range excludes its upper bound, so any child index can be picked;
            // an empty group gets index 0 and its loop does nothing.
            SetSelectedPart(m_roof.transform, Random.Range(0, m_roof.transform.childCount));
        }

        if (m_lvl1 != null)
        {
            SetSelectedPart(m_lvl1.transform, Random.Range(0, m_lvl1.transform.childCount));
        }

        if (m_lvl2 != null)
        {
            SetSelectedPart(m_lvl2.transform, Random.Range(0, m_lvl2.transform.childCount));
        }

        if (m_lvl3 != null)
        {
            SetSelectedPart(m_lvl3.transform, Random.Range(0, m_lvl3.transform.childCount));
        }

        foreach (Transform t in trsToDestroy)
        {
            // Destroy takes effect at the end of the frame, so the child is detached first to
            // leave the hierarchy at once.
            t.parent = null;
            Destroy(t.gameObject);
        }

        Destroy(this);
    }

    private void SetSelectedPart(Transform parent, int index)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (i == index)
            {
                child.gameObject.SetActive(true);
            }
            else
            {
                // Unchosen children are only queued here, so the indices of the loop stay stable
                // while it runs.
                trsToDestroy.Add(child);
            }
        }
    }

}
