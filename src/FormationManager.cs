/*
 * Keeps the list of enabled formations and creates new ones from a prefab. Init must run before
 * any formation is enabled, because formations register themselves through the static instance in
 * OnEnable.
 */
using System.Collections.Generic;
using UnityEngine;

public class FormationManager : MonoBehaviour
{
    [SerializeField]
    private GameObject m_formationPrefab;

    List<Formation> m_formations = new List<Formation>();

    private static FormationManager m_instance;
    public static FormationManager instance
    {
        get
        {
            return m_instance;
        }
    }
    public void Init()
    {
        m_instance = this;
    }

    public void AddFormation(Formation formation)
    {
        if (m_formations.Contains(formation) == false)
        {
            m_formations.Add(formation);
        }
    }

    public void RemoveFormation(Formation formation)
    {
        m_formations.Remove(formation);
    }

    public List<Formation> formations
    {
        get
        {
            return m_formations;
        }
    }

    public Formation CreateFormation()
    {
        GameObject tmp = Instantiate(m_formationPrefab);
        return tmp.GetComponent<Formation>();
    }

    /// <summary>
    /// Returns a formation sized for agentsCount and placed on target. InitAgents must still be
    /// called to bind the agents.
    /// </summary>
    public Formation CreateFormation(int agentsCount, Vector3 target, bool autoDestroy = true)
    {
        Formation tmp = CreateFormation();
        tmp.Init(agentsCount, target, autoDestroy);
        return tmp;
    }
}
