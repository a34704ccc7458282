/*
 * Base for mood sources. Each instance keeps its own total in m_currentMoodCount and mirrors every
 * change to ResourceManager under its mood type. The two stay in step as long as changes go
 * through AddMood and RemoveMood. Enabled instances sit in a static list, which GetMoodCount sums
 * per type and GetAllCount sums across all types.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoodModifier : MonoBehaviour
{
    public delegate void OnMoodChanged(MoodModifier moodModifier);    
    public event OnMoodChanged onMoodChanged;
    
    [SerializeField]
    protected MoodType m_moodType;
    protected float m_currentMoodCount;

    private static List<MoodModifier> m_allModifiers = new List<MoodModifier>();
    /// <summary>
    /// Extra factor for subclasses to apply; it is zero until one sets it.
    /// </summary>
    protected float m_bonus;    

    protected virtual void OnEnable()
    {
        m_allModifiers.Add(this);
    }

    protected virtual void Start()
    {        
    }

    protected virtual void Update()
    {        
    }

    protected virtual void OnDisable()
    {
        m_allModifiers.Remove(this);
    }

    protected virtual void AddMood(float count)
    {               
        m_currentMoodCount += count;
        ResourceManager.instance.AddMood(count, m_moodType);
        onMoodChanged?.Invoke(this);
    }
    
    protected virtual void RemoveMood(float count)
    {
        // Removing a negative count raises the total, which undoes an earlier negative AddMood.
        m_currentMoodCount -= count;
        ResourceManager.instance.RemoveMood(count, m_moodType);
        onMoodChanged?.Invoke(this);
    }

    public float currentMood
    {
        get
        {
            return m_currentMoodCount;
        }
    }

    public static float GetMoodCount(MoodType type)
    {
        float res = 0;
        foreach(var modifier in m_allModifiers)
        {
            if(modifier.m_moodType == type)
            {
                res += modifier.currentMood;
            }
        }

        return res;
    }

    public static float GetAllCount()
    {
        float res = 0;
        foreach(var modifier in m_allModifiers)
        {
            res += modifier.currentMood;
        }

        return res;
    }
}
