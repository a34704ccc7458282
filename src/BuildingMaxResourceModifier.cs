using UnityEngine;

public class BuildingMaxResourceModifier : MaxResourcesModifier
{
    private BaseBuilding m_building;

    protected override void OnEnable()
    {
        base.OnEnable();
        m_building = GetComponent<BaseBuilding>();
        
        m_building.onBuilt += OnBuilt;
        m_building.onPostLevelChange += OnPostLevelChange;
    }

    /// <summary>
    /// The first level adds the full limits and each later level half of them.
    /// </summary>
    private void OnPostLevelChange(BaseBuilding building)
    {        
        AddResource(m_building.lvl == 1 ? 1.0f : 0.5f);
    }

    private void OnBuilt(BaseBuilding building)
    {
        AddResource(m_building.lvl == 1 ? 1.0f : 0.5f);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        
        m_building.onBuilt -= OnBuilt;
        // On death, takes back what the levels added: 1x for the first and 0.5x for each later one.
        if(m_building.dead)
        {
            RemoveResource(1.0f + 0.5f * (m_building.lvl - 1));
        }
    }
}
