/*
 * Shows a ghost marker over a building that is being placed, snapped to the terrain heightmap
 * grid. It listens to Map events: a newly created building is followed each frame and the meshes
 * are shown. Placing or destroying the building stops the following and hides the meshes. When a
 * placed building has the terrain-modifying condition, the terrain editor is updated from its
 * render texture inside the building's update zone.
 */
using UnityEngine;

public class TerrainModificationGhost : MonoBehaviour
{
    [SerializeField] private Map m_map;
    [SerializeField] private TerrainEditor m_terrainEditor;
    private MeshRenderer[] m_meshes;
    private BaseBuilding m_building;
    private float m_tileSize = 0.46f;

    private void OnEnable()
    {
        m_map.onNewBuildingCreated += OnNewBuildingCreated;
        m_map.onNewBuildingPlaced += OnNewBuildingPlaced;
        m_map.onNewBuildingDestroyed += OnNewBuildingDestroyed;
        m_meshes = GetComponentsInChildren<MeshRenderer>();
        // Tile size is the map's world size per heightmap sample. For example, map size 256 with
        // resolution 513 gives about 0.499, replacing the 0.46 default.
        m_tileSize = ((float)m_map.size / (float)m_terrainEditor.terrain.terrainData.heightmapResolution);
        HideMeshes();
    }

    /// <summary>
    /// These unsubscriptions mirror OnEnable, so a disabled ghost does not react to map events.
    /// </summary>
    private void OnDisable()
    {
        m_map.onNewBuildingCreated -= OnNewBuildingCreated;
        m_map.onNewBuildingPlaced -= OnNewBuildingPlaced;
        m_map.onNewBuildingDestroyed -= OnNewBuildingDestroyed;
    }

    private void OnNewBuildingCreated(BaseBuilding building)
    {
        m_building = building;
        FollowBuilding();
        ShowMeshes();
    }

    private void OnNewBuildingPlaced(BaseBuilding building)
    {
        StopFollowBuilding();
        if (building.HaveCondition(Conditions.MODIFIYNG_TERRAIN))
            m_terrainEditor.UpdateFromRenderTexture(new Bounds(building.position, building.terrainUpdateZone));
    }

    private void OnNewBuildingDestroyed()
    {
        StopFollowBuilding();
    }

    private void StopFollowBuilding()
    {
        m_building = null;
        HideMeshes();
    }

    private void HideMeshes()
    {
        foreach (MeshRenderer mesh in m_meshes)
        {
            mesh.enabled = false;
        }
    }

    private void ShowMeshes()
    {
        foreach (MeshRenderer mesh in m_meshes)
        {
            mesh.enabled = true;
        }
    }

    private void Update()
    {
        if (m_building != null)
        {
            FollowBuilding();
            // The modified-terrain camera is re-enabled on every frame the building is being
            // followed.
            ModifiedTerrainCam.instance.EnableCam();
        }
    }

    private void FollowBuilding()
    {
        Vector3 newPosition = m_building.position;

        // Snaps X and Z to the centre of their cell: truncate to a cell index, scale it back and
        // add half a tile. With tile 0.5, x 3.7 becomes 7, then 3.5, then 3.75. The int cast
        // truncates toward zero, so -0.3 becomes 0.25. Y keeps the building's height.
        newPosition.x = (int)(newPosition.x / m_tileSize);
        newPosition.z = (int)(newPosition.z / m_tileSize);
        newPosition.x *= m_tileSize;
        newPosition.z *= m_tileSize;
        newPosition.x += m_tileSize / 2;
        newPosition.z += m_tileSize / 2;

        transform.position = newPosition;
    }
}
