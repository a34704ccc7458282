/*
 * Stops a hunter hut's production once its placed cell has no animal spawner, or has one that can
 * no longer create animals and has none left.
 */
using UnityEngine;

public class HunterHutResourceModifier : BuildingResourceModifier
{
    private bool deersMissing;

    public override bool active
    {
        get
        {
            return deersCheck && base.active;
        }

        set
        {
            base.active = value;
        }
    }

    public bool deersCheck
    {
        get
        {
            // Latches: once the check has failed, every later read returns false without looking
            // at the spawner again.
            if (deersMissing)
                return false;

            deersMissing = m_building.isPlaced && (m_building.cell.animalSpawner == null || (!m_building.cell.animalSpawner.canCreateNewAnimals && m_building.cell.animalSpawner.animals.Count == 0));
            return !deersMissing;
        }
    }
}
