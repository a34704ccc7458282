/*
 * A map spot where one fixed building type may be placed. On enable it registers with
 * ResourceManager, which hands it out through GetFreeResourcePlaceNearPosition while no building
 * is set on it and the query point lies within its fixing radius.
 */
using UnityEngine;
public class ResourcePlace : BaseResource
{
    [Space(10)]
    [SerializeField] BuildingType m_buildingType = BuildingType.ARCHERY;
    [SerializeField] float m_fixingRadius = 1;
    [Space(10)]
    [SerializeField] Vector3 m_spawnPosition = Vector3.zero;
    [SerializeField] float m_spawnRadius = 1;

    FixedPlaceBuilding m_building;

    void OnDrawGizmos()
    {
    }

    /// <summary>
    /// Needs ResourceManager.Init to have run already, since instance is null before that.
    /// </summary>
    private void OnEnable()
    {
        ResourceManager.instance.AddResourcePlace(this);
    }

    public override void Init(MapCell cell)
    {
        base.Init(cell);

        // Fresh placements get a random yaw; during save/load the rotation is left as is.
        if (!Game.IN_SAVE_LOAD_GAME)
            transform.localEulerAngles = new Vector3(0, Random.Range(0f, 360f), 0);
    }

    protected override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();

        Gizmos.color = Color.red;
        // Shows the fixing radius that GetFreeResourcePlaceNearPosition tests against; the colour
        // is reset for other gizmos afterwards.
        Gizmos.DrawWireSphere(transform.position, m_fixingRadius);
        Gizmos.color = Color.white;
    }

    void OnPostScan(AstarPath script)
    {
        // Unsubscribes on its first call, so each subscription runs at most once.
        AstarPath.OnLatePostScan -= OnPostScan;
    }

    #region Getters
    /// <summary>
    /// Passing null frees the place again, since haveBuilding only tests for null.
    /// </summary>
    public void SetBuilding(FixedPlaceBuilding building) { m_building = building; }

    public bool haveBuilding { get { return m_building != null; } }

    public BuildingType buildingType { get { return m_buildingType; } }

    public Vector3 position { get { return transform.position; } }
    public float fixingRadius { get { return m_fixingRadius; } }

    #endregion
}
