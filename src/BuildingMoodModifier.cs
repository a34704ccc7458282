/*
 * Turns a building into a mood source. A building without worker slots gives its flat stats mood
 * once built and swaps it for the new value on a level change. A staffed building gives mood
 * scaled by the workers in place, recomputed when a worker arrives or the level changes.
 */
using UnityEngine;

public class BuildingMoodModifier : MoodModifier
{
    private BaseBuilding m_building;
    protected override void OnEnable()
    {
        base.OnEnable();
        m_building = GetComponent<BaseBuilding>();
        m_building.onWorkerInPlace += UpdateMood;
        m_building.onBuilt += OnBuilt;
        m_building.onPostLevelChange += OnStatsUpdate;
    }

    

    protected override void OnDisable()
    {
        base.OnDisable();
        m_building.onWorkerInPlace -= UpdateMood;
        m_building.onPostLevelChange -= OnStatsUpdate;
        m_building.onBuilt -= OnBuilt;
    }
    private void OnBuilt(BaseBuilding building)
    {
        if(m_building.maxWorkers == 0)
        {
            AddMood(m_building.buildingStats.mood);
        }
    }
    private void OnStatsUpdate(BaseBuilding building)
    {
        if(m_building.maxWorkers == 0)
        {
            // A loaded building changes its level before it is built; OnBuilt adds its mood then.
            if(m_building.isBuild)
            {
                RemoveMood(m_currentMoodCount);
                AddMood(m_building.buildingStats.mood);
            }
            return;
        }
        UpdateMood();
    }

    protected void UpdateMood()
    {
        // Withdrawing the whole current amount before adding keeps m_currentMoodCount equal to the
        // latest value only.
        RemoveMood(m_currentMoodCount);
        AddMood(mood);
    }

    protected float mood
    {
        get
        {
            // Example: mood 2, three workers and bonus 0.5 give 2 × 3 × 1.5 = 9, and no workers
            // give 0.
            return m_building.buildingStats.mood * m_building.workersInPlace.Count *(1+m_bonus);
        }
    }
}
