/*
 * Base for components that react to the LevelModifier on the same object. OnEnable hooks its three
 * virtual handlers to the changed, restore and loaded events, and OnDisable unhooks them.
 * Overrides must call the base methods. With no LevelModifier present, nothing is hooked and the
 * handlers never run.
 */
using UnityEngine;

public class LevelUpModifier : MonoBehaviour
{
    private LevelModifier m_lvlModifier;
    protected virtual void OnEnable()
    {
        m_lvlModifier = GetComponent<LevelModifier>();
        if(m_lvlModifier != null)
        {
            m_lvlModifier.onLvlChanged += OnLvlChanged;
            m_lvlModifier.onRestoreLvl += OnRestoreLvl;
            m_lvlModifier.onLvlLoaded += OnLvlLoaded;
        }
    }

    protected virtual void OnRestoreLvl(LevelModifier lvlModifier)
    { }

    protected virtual void OnLvlChanged(LevelModifier lvlModifier)
    {        
    }

    protected virtual void OnLvlLoaded(LevelModifier lvlModifier)
    {        
    }

    protected virtual void OnDisable()
    {
        if(m_lvlModifier != null)
        {
            m_lvlModifier.onLvlChanged -= OnLvlChanged;
            m_lvlModifier.onRestoreLvl -= OnRestoreLvl;
            m_lvlModifier.onLvlLoaded -= OnLvlLoaded;
        }
    }
}
