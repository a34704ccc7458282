/*
 * Tracks a level and experience for an owner found through m_parentId, and announces changes by
 * events. Adding exp levels up once the threshold is met. At the top level, surplus exp goes to
 * m_expOverLvl, and removing exp draws on that surplus first and can drop the level. Every enabled
 * instance sits in a static list, so saved data can be matched to its modifier by parent id.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelModifier : MonoBehaviour
{
    public delegate void OnLvlLoaded(LevelModifier lvlModifier);
    public delegate void OnLvlChanged(LevelModifier lvlModifier);
    public delegate void OnRestoreLvl(LevelModifier lvlModifier);
    public delegate void OnExpChanged(LevelModifier lvlModifier);

    public event OnLvlLoaded onLvlLoaded;
    public event OnLvlChanged onLvlChanged;
    public event OnRestoreLvl onRestoreLvl;
    public event OnExpChanged onExpChanged;
    
    
    /// <summary>
    /// Shared by all subclasses. Entries leave only on destroy, so OnEnable checks for duplicates.
    /// </summary>
    private static List<LevelModifier> m_allModifiers = new List<LevelModifier>();
    
    protected int m_parentId = -1;

    private int m_lvl;
    private float m_exp;
    
    /// <summary>
    /// Exp gained at the top level beyond the full bar.
    /// </summary>
    private float m_expOverLvl;
    protected int m_minLvl = 1;
    protected int m_maxLvl;
    protected int m_expirienceBase = 100;

    protected virtual void OnEnable()
    {
        if(m_lvl < m_minLvl)
        {
            m_lvl = m_minLvl;
        }
        if(!m_allModifiers.Contains(this))
        {
            m_allModifiers.Add(this);
        }
        // While a save loads, the id is resolved later by GetModifierWithParentId, which calls
        // FindParentId itself.
        if(!Game.IN_SAVE_LOAD_GAME)
        {
            FindParentId();
        }
    }
    protected virtual void OnDisable()
    {
    }
    private void OnDestroy()
    {
        m_allModifiers.Remove(this);
    }

    public void AddExp(float exp)
    {
        if(isMaxLvl)
        {
            m_expOverLvl += exp;
            return;
        }
        
        m_exp += exp;        

        // This is the threshold of the level before any level-up in this call, and a single call
        // raises at most one level.
        int expToLvlUp = ExpToLvlUp();        

        if(m_exp >= expToLvlUp)
        {
            LvlUp();            
            // Example with max level 3: at level 2 with 150 exp, adding 70 gives 220 and the level
            // becomes 3. Then 20 goes to m_expOverLvl and m_exp stays at 200, which ExpToLvlUp
            // still returns at the top, so the bar reads full.
            if(isMaxLvl)
            {
                m_expOverLvl += m_exp - expToLvlUp;
                m_exp = expToLvlUp;
            }
            else
            {
                // Below the top, the remainder carries over: level 1 with 80 exp plus 30 becomes
                // level 2 with 10.
                m_exp -= expToLvlUp;                               
            }            
        }
        
        onExpChanged?.Invoke(this);
    }

    public void RemoveExp(float exp)
    {
        
        if(isMaxLvl)
        {
            m_expOverLvl -= exp;
            if(m_expOverLvl < 0)
            {
                // A deficit larger than the surplus is taken from m_exp: with surplus 20, removing
                // 50 leaves m_exp at 200 − 30 = 170.
                m_exp += m_expOverLvl;
                m_expOverLvl = 0;
            }
        }
        else
        {
            m_exp -= exp;
        }

        // With no surplus left, the level drops from the top.
        if(isMaxLvl && m_expOverLvl == 0)
        {
            LvlDecrease();
        }
        
        if(m_exp < 0)
        {
            if (m_lvl > m_minLvl)
            {
                LvlDecrease();
                // Borrows from the lower level's bar: level 2 with 30 exp, minus 50, gives -20, so
                // the result is level 1 with 100 − 20 = 80.
                m_exp = ExpToLvlUp()+m_exp;
            }
            else
            {
                m_exp = 0;
            }
        }

        onExpChanged?.Invoke(this);
    }

    public bool Save(LevelModifierSave save)
    {
        if(m_parentId < 0)
        {
            return false;
        }
        
        save.parentId = m_parentId;
        save.lvl = m_lvl;
        save.exp = m_exp;
        save.expOverLvl = m_expOverLvl;
        
        return true;
    }

    public void Load(LevelModifierSave save)
    {
        m_lvl = save.lvl;
        m_exp = save.exp;
        m_expOverLvl = save.expOverLvl;
        LoadLevel(m_lvl);
    }
        
    public virtual void FindParentId()
    {
    }
    protected virtual void LvlUp()
    {
        SetLevel(m_lvl + 1);
    }

    protected virtual void LvlDecrease()
    {
        SetLevel(m_lvl - 1);
    }

    private void LoadLevel(int lvl)
    {
        ChangeLvl(lvl);
        onLvlLoaded?.Invoke(this);
    }

    private void SetLevel(int lvl)
    {
        ChangeLvl(lvl);
        onLvlChanged?.Invoke(this);
    }

    private void ChangeLvl(int lvl)
    {      
        // Out-of-range levels are ignored, but SetLevel still raises onLvlChanged.
        if(lvl < m_minLvl || lvl > m_maxLvl)
        {
            return;
        }

        m_lvl = lvl;
    }
    protected void ResetExp()
    {        
        m_exp = 0;
    }

    protected void RestorLvl()
    {
        onRestoreLvl?.Invoke(this);        
    }

    public virtual int ExpToLvlUp()
    {
        if(isMaxLvl)
        {
            return (m_lvl-1)*m_expirienceBase;
        }
        return (m_lvl) * m_expirienceBase;
    }

    public bool isMaxLvl
    {
        get
        {
            return currentLvl == m_maxLvl;
        }
    }

    public int currentLvl
    {
        get
        {
            return m_lvl;
        }
    }
    public float currentExp
    {
        get
        {
            return m_exp;
        }
    }

    public static LevelModifier GetModifierWithParentId(int parentId)
    {
        foreach (var modifier in allModifiers)
        {
            modifier.FindParentId();
            if(modifier.m_parentId == parentId)
            {
                return modifier;
            }
        }
        return null;
    }

    public static List<LevelModifier> allModifiers
    {
        get
        {
            return m_allModifiers;
        }
    }
}
