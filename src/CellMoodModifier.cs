/*
 * Gives the cell mood from its CellLevelModifier: 1.5 per level above 1, so level 3 yields 3. Each
 * level change withdraws the current amount and adds the new one.
 */
using UnityEngine;

public class CellMoodModifier : MoodModifier
{
    private CellLevelModifier m_lvlModifier;
    private float m_moodForLvl = 1.5f;

    protected override void OnEnable()
    {
        base.OnEnable();
        m_lvlModifier = GetComponent<CellLevelModifier>();
        m_lvlModifier.onLvlChanged += OnLevelChanged;
    }

    

    protected override void OnDisable()
    {
        base.OnDisable();
        m_lvlModifier.onLvlChanged -= OnLevelChanged;
    }


    private void OnLevelChanged(LevelModifier lvlModifier)
    {
        RemoveMood(m_currentMoodCount);
        AddMood((m_lvlModifier.currentLvl-1)*m_moodForLvl);
    }
}
