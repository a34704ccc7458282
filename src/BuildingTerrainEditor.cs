/*
 * Ties a building's terrain-editing mesh and collider to the building's lifecycle and to
 * ModifiedTerrainCam renders. Before placement the mesh is hidden only for the camera's pending
 * terrain-update render and restored after, and towers turn to face their map point's highest cell
 * each frame; on placement the collider is enabled for terrain-modifying buildings, and on
 * destruction a terrain update is queued.
 */
using UnityEngine;

public class BuildingTerrainEditor : MonoBehaviour {
    protected Collider m_collider;
    protected BaseBuilding m_building;

    [SerializeField]
    protected MeshRenderer m_meshRenderer;

    protected virtual void OnEnable() {
        // The collider stays off until placement; m_building must exist in a parent, since the
        // subscriptions below use it.
        m_collider = GetComponentInChildren<Collider>();
        m_building = GetComponentInParent<BaseBuilding>();
        if (m_meshRenderer == null) {
            m_meshRenderer = GetComponent<MeshRenderer>();
        }
        if (m_collider) {
            m_collider.enabled = false;
        }
        m_building.onPlaced += OnBuildingPlaced;
        m_building.onDestroyed += OnBuildingDestroyed;
        ModifiedTerrainCam.instance.onPreRenderEvent += OnModifiedTerrainCamPreRender;
        ModifiedTerrainCam.instance.onPostRender += OnModifiedTerrainCamPostRender;
    }


    /// <summary>
    /// Removes exactly the four handlers added in OnEnable so no event keeps calling a disabled
    /// component.
    /// </summary>
    protected virtual void OnDisable() {
        m_building.onPlaced -= OnBuildingPlaced;
        m_building.onDestroyed -= OnBuildingDestroyed;
        ModifiedTerrainCam.instance.onPreRenderEvent -= OnModifiedTerrainCamPreRender;
        ModifiedTerrainCam.instance.onPostRender -= OnModifiedTerrainCamPostRender;
    }

    private void OnModifiedTerrainCamPreRender() {
        if (!m_building.isPlaced && ModifiedTerrainCam.instance.haveBoundsToUpdateTerrain) {
            m_meshRenderer.enabled = false;
        }
    }

    private void OnModifiedTerrainCamPostRender() {
        if (!m_building.isPlaced) {
            m_meshRenderer.enabled = true;
        }
    }

    private void OnBuildingPlaced(BaseBuilding building) {
        // Placed buildings skip the rotation in Update, so loaded towers turn once here.
        if (Game.IN_SAVE_LOAD_GAME) {
            RotateTowardsHighestCellMassCenter();
        }
        if (building.HaveCondition(Conditions.MODIFIYNG_TERRAIN) && m_collider) {
            m_collider.enabled = true;
        }
    }

    private void OnBuildingDestroyed() {
        if (m_building.isPlaced) {
            gameObject.SetActive(false);
        }
        if (m_building.isPlaced && m_building.HaveCondition(Conditions.MODIFIYNG_TERRAIN)) {
            ModifiedTerrainCam.instance.AddUpdateTerrainBounds(new Bounds(m_building.position, m_building.terrainUpdateZone));
            // The terrain is refreshed and the camera enabled at once only by day; otherwise only
            // the bounds are added.
            if (SunAndMoon.instance.isDay) {
                ModifiedTerrainCam.instance.UpdateTerrainAfterRender();
                ModifiedTerrainCam.instance.EnableCam();
            }
        }
    }

    void Update() {
        if (m_building.isPlaced) {
            return;
        }
        RotateTowardsHighestCellMassCenter();
    }

    public void RotateTowardsHighestCellMassCenter() {
        if (m_building.type != BuildingType.TOWER_WOOD && m_building.type != BuildingType.TOWER_STONE) {
            return;
        }
        var tower = (Tower)m_building;
        if (tower.mapPoint) {
            Vector3 direction = tower.mapPoint.GetComponent<MapPoint>().GetHighestCell().massCenter - transform.position;
            // Zeroing y keeps the tower upright, turning it only around the vertical axis.
            direction.y = 0;
            transform.forward = direction;
        }
    }
}
