/*
 * A building level is a prefab component that holds the level's serialized description (type,
 * level type, height, stats, upgrade prefabs). It also exposes lazily found navigation child
 * objects. OnEnable caches the child BuildingProcess and BuildingLevelView and hides every object
 * in m_enableOnBuilded. OnBuilded turns those objects back on. Subclasses add level-specific
 * references and can override AfterWallLinksRebuilded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class BuildingLevel : MonoBehaviour
{
    [SerializeField] private string m_localizationId = "";

    [SerializeField, Space(10f)] private BuildingType m_type = BuildingType.ARCHERY;
    [SerializeField] private BuildingLevelType m_lvlType;

    [SerializeField] private bool m_removed = false;
    [SerializeField] private float m_height = 4f;
    [SerializeField] private BuildingStats m_stats;

    /// <summary>
    /// Objects hidden when the level is enabled and shown again by OnBuilded; the list must be
    /// assigned, because both loops iterate it without a null check.
    /// </summary>
    [SerializeField] private List<GameObject> m_enableOnBuilded;

    // Для обновления постройки
    [SerializeField] private GameObject m_nextLvl;
    [SerializeField] private GameObject m_nextType;

    private GameObject m_graphWalkable;
    private GameObject m_agentWalkable;
    private GameObject m_graphObstacle;

    // manual refs
    private BuildingProcess m_buildingProcess;
    private BuildingLevelView m_levelView;

    private void OnEnable()
    {
        m_buildingProcess = GetComponentInChildren<BuildingProcess>();
        m_levelView = GetComponentInChildren<BuildingLevelView>();

        // Runs on every enable, so a level that is re-enabled hides these objects again until
        // OnBuilded is called once more.
        foreach (var go in m_enableOnBuilded)
            go.SetActive(false);
    }

    private void OnDrawGizmosSelected()
    {
        // The box is 1 by height by 1 and centred at half the height, so its base sits at the
        // transform's origin; with the default height of 4 the centre is 2 units up.
        Gizmos.DrawWireCube(new Vector3(transform.position.x,
            height / 2f + transform.position.y,
            transform.position.z), new Vector3(1, height, 1));
    }

    public void OnBuilded()
    {
        foreach (var go in m_enableOnBuilded)
            go.SetActive(true);
    }

    /// <summary>
    /// Does nothing here; GateLevel overrides it to link its wall positions.
    /// </summary>
    public virtual void AfterWallLinksRebuilded() { }

    public GameObject graphWalkable
    {
        get
        {
            if (m_graphWalkable == null)
                m_graphWalkable = transform.Find("graph_walkable").gameObject;

            return m_graphWalkable;
        }
    }

    public GameObject graphObstacle { get
        {
            if (m_graphObstacle == null)
                m_graphObstacle = transform.Find("graph_obstacle").gameObject;

            return m_graphObstacle;
        } }

    public GameObject agentWalkable
    {
        get
        {
            // Same lazy direct-child lookup, for the agent walkable object.
            if (m_agentWalkable == null)
                m_agentWalkable = transform.Find("agent_walkable").gameObject;

            return m_agentWalkable;
        }
    }

    public float height
    {
        get { return m_height; }
    }

    public BuildingStats stats
    {
        get { return m_stats; }
    }

    public BuildingProcess buildingProcess
    {
        get { return m_buildingProcess; }
    }

    public bool isRemoved
    {
        get { return m_removed; }
    }

    public GameObject nextLvl
    {
        get { return m_nextLvl; }
    }

    public GameObject nextType
    {
        get { return m_nextType; }
    }

    public BuildingType type
    {
        get { return m_type; }
    }

    public BuildingLevelType lvlType
    {
        get { return m_lvlType; }
    }

    public BuildingLevelView levelView
    {
        get
        {
            if (m_levelView == null)
                m_levelView = GetComponentInChildren<BuildingLevelView>();

            return m_levelView;
        }
    }

    public string localizationId
    {
        get { return m_localizationId; }
    }
}
