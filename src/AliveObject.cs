/*
 * Tracks health and a set of condition flags for any object that can be damaged, and reports
 * changes to health bars and listeners. Damage arrives through TakeDamage and is scaled by
 * DamageMatrix for the object's armor type. When health reaches zero, Die swaps the ALIVE
 * condition for DEAD and raises onDie. Every health change ends in OnHealthChanged, which raises
 * onHealthChanged and, when the game setting is on, keeps the bar visible only while health is
 * below maximum. OnEnable resets health to the base value and registers a bar with HpBarsGUI;
 * OnDisable removes that bar.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;
using Pathfinding;


public class AliveObject : CachedMonoBehaviour
{
    public delegate void HealthChangedHandler(AliveObject aliveObject);
    public event HealthChangedHandler onHealthChanged;

    /// <summary>
    /// onDie is raised by Die after the DEAD condition is already set, so handlers see dead as
    /// true.
    /// </summary>
    public delegate void DieHandler(AliveObject aliveObject);
    public event DieHandler onDie;

    public delegate void OnSelect(AliveObject aliveObject);
    public event OnSelect onSelect;

    public delegate void OnDeselect(AliveObject aliveObject);
    public event OnDeselect onDeselect;

    [SerializeField]
    protected string m_nameLocalizationId = "";

    [Space(10)]

    [SerializeField]
    float m_baseHealth = 1f;
    [Space(10)]

    [SerializeField]
    protected float m_hpBarYOffset = 2f;
    [SerializeField]
    protected float m_hpBarWidth = 50f;

    [Space(10)]

    [SerializeField]
    public float m_combatSizeX = 2f;
    [SerializeField]
    public float m_combatSizeZ = 2f;

    [SerializeField]
    protected float m_deadTime = 1.0f;

    [SerializeField]
    ArmorType m_armorType = ArmorType.LIGHT;

    /// <summary>
    /// Ceiling for m_health. OnEnable resets it to m_baseHealth, and SetMaxHealth changes it,
    /// accepting only whole numbers.
    /// </summary>
    protected float m_maxHealth = 1f;
    protected float m_health = 1f;

    [SerializeField]
    protected Vector3 m_arrowTargetOffset = new Vector3(0f, 0.74f, 0f);

    /// <summary>
    /// A removed condition stays here as a false entry rather than being deleted.
    /// m_dbgConditionList is rebuilt from the true entries in OnDrawGizmosSelected.
    /// </summary>
    [SerializeField]
    protected Dictionary<Condition, bool> m_conditions = new Dictionary<Condition, bool>();

    [SerializeField]
    protected List<Condition> m_dbgConditionList = new List<Condition>();

    [SerializeField]
    Vector2 m_combatBordersOffset;

    [SerializeField]
    protected bool m_godMode;

    [SerializeField]
    protected bool m_takesMinimalDamage;

    /// <summary>
    /// Only AddCondition writes this flag, so whichever of ALIVE or DEAD was added last decides
    /// alive and dead.
    /// </summary>
    bool m_alive = true;

    [SerializeField]
    protected Factions m_faction;

    /// <summary>
    /// Stored only for the hit that drops health to zero; earlier hits do not store it.
    /// </summary>
    protected DamageData m_lastDamageData = null;

    [SerializeField]
    protected SimpleAudioEvent m_onSelectedSFX;

    protected bool m_needHealthbar = true;
    bool m_dbgConditionsChanged = false;

    Buff m_hpBuff;

    float tmp;
    bool tmpRet;

    public static float HAVE_CONDITION_TIME;

    public virtual void OnEnable()
    {
        // The maximum is reset first so HealToMaxHP fills to the base value; that fires
        // OnHealthChanged before the bar is registered below.
        m_maxHealth = m_baseHealth;
        HealToMaxHP();

        AddCondition(Conditions.ALIVE);
        if(m_needHealthbar)
            HpBarsGUI.instance.AddBar(this, m_faction == Factions.PLAYER ? Color.green : Color.red);
    }

    public virtual void OnDisable()
    {
        HpBarsGUI.instance.RemoveBar(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public virtual void TakeDamage(DamageData damageData)
    {
        // God mode and dead objects ignore damage entirely, so no event fires and m_lastDamageData
        // keeps its old value.
        if (m_godMode)
            return;

        if(dead)
            return;

        // With the ZERO_DAMAGE switch on, health never drops, but OnHealthChanged still fires.
        // Example: 10 ARROW damage against HEAVY armor removes 10 × 0.2 = 2 health.
        if(!Consts.ZERO_DAMAGE)
            m_health -= DamageMatrix.GetDamage(m_armorType, damageData.damageType, damageData.damage);
        
        // Health is clamped to zero before Die, and OnHealthChanged still runs after death.
        if(m_health <= 0f)
        {
            m_health = 0f;

            m_lastDamageData = damageData;

            Die();
        }

        OnHealthChanged();
    }

    public void OnHealthChanged()
    {
        if (onHealthChanged != null)
            onHealthChanged(this);

        if(GameSettings.SHOW_DAMAGED_UNITS_HEALTH)
        {
            // maxHealth is truncated to an int. With a float maximum of 10.5 and health 10.2, the
            // comparison 10.2 < 10 fails, so the bar is hidden.
            if (m_health < maxHealth)
            {
                if (!HpBarsGUI.instance.IsBarShowing(this))
                    ShowHpBar(true);
            }
            else
            {
                if (HpBarsGUI.instance.IsBarShowing(this))
                    ShowHpBar(false);
            }
        }
    }

    public void AddHpBuff(Buff buff)
    {
        m_hpBuff = buff;
        if(m_hpBuff != null)
        {
            // The extra health is the buff's share above the maximum: max 100 and buffMult 1.5
            // give 50. HealHp caps the sum at maxHealth, which this method does not raise.
            float hpToHeal = maxHealth * buff.buffMult - maxHealth;
            HealHp(hpToHeal, false);
        }
        else
        {
            // Clearing the buff still calls HealHp with zero. That pulls any health above
            // maxHealth down to it and refreshes the bar.
            HealHp(0f, false);
        }
    }

    public void HealHp(float hpCount, bool withFX = true)
    {
        m_health = Mathf.Min(maxHealth, m_health + hpCount);

        if(withFX)
            FXManager.instance.CreateFX(FX_TYPE.CHAR_HEAL, transform.position);

        OnHealthChanged();
    }

    protected virtual void Die()
    {
        // SetDead runs first so the object is already flagged DEAD when onDie listeners run.
        SetDead(true);

        if (onDie != null)
            onDie(this);
    }

    public virtual void Resurrect()
    {
        
    }

    /// <summary>
    /// Truncates the float maximum toward zero, so 12.9 reads as 12. fullHealth and the bar logic
    /// compare against this int.
    /// </summary>
    public int maxHealth
    {
        get
        {
            return (int)m_maxHealth;
        }
    }

    public float health
    {
        get
        {
            return m_health;
        }

        set
        {
            m_health = value;
        }
    }

    public bool dead
    {
        get
        {
            return !m_alive;
        }
    }

    public bool alive
    {
        get
        {
            return m_alive;
        }
    }

    public bool fullHealth
    {
        get
        {
            // True only when health exactly equals the truncated maximum, so fractional health
            // left by scaled damage reads as not full.
            return m_health == maxHealth;
        }
    }

    public virtual Vector3 GetArrowTarget()
    {
        return transform.position + m_arrowTargetOffset;
    }

    public virtual Vector3 speed
    {
        get
        {
            return new Vector3(0f, 0f, 0f);
        }
    }

    protected virtual void OnDrawGizmos()
    {
        
    }

    protected virtual void OnDrawGizmosSelected()
    {
        if (m_arrowTargetOffset.sqrMagnitude > 0f)
            Gizmos.DrawWireSphere(transform.position + m_arrowTargetOffset, 0.1f);

        if (m_combatSizeX > 0f && m_combatSizeZ > 0f)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(transform.position + new Vector3(0f, 0.5f, 0f) + new Vector3(m_combatBordersOffset.x, 0f, m_combatBordersOffset.y), new Vector3(m_combatSizeX, 1f, m_combatSizeZ));
        }


        // The debug list is rebuilt only when a condition changed since the last rebuild. Because
        // this runs during gizmo drawing, the rebuild happens only in the editor while the object
        // is selected.
        if (m_dbgConditionsChanged)
        {
            m_dbgConditionsChanged = false;
            m_dbgConditionList.Clear();

            foreach(KeyValuePair<Condition, bool> cond in m_conditions)
            {
                if (cond.Value)
                    m_dbgConditionList.Add(cond.Key);
            }
        }
    }

    public float maxCombatSize
    {
        get
        {
            return Mathf.Max(m_combatSizeX, m_combatSizeZ);
        }
    }

    public virtual Vector3 GetNavPosition(Vector3 agentPosition)
    {
        return transform.position;
    }

    public bool godMode
    {
        get
        {
            return m_godMode;
        }

        set
        {
            m_godMode = value;
        }
    }

    public bool takesMinimalDamage
    {
        get
        {
            return m_takesMinimalDamage;
        }

        set
        {
            m_takesMinimalDamage = value;
        }
    }

    public float deadTime
    {
        get
        {
            return m_deadTime;
        }
    }

    public Vector3 midPosition
    {
        get
        {
            // Raises the position cached by the base class by 0.6 on Y.
            return m_cachedPosition + new Vector3(0f, 0.6f, 0f);
        }
    }

    public void InitHealth(int maxHealth)
    {
        SetMaxHealth(maxHealth);
        HealToMaxHP();
    }

    public void AddMaxHealth(int health)
    {
        // Works on the truncated maximum and then refills health. Adding 5 to a maximum of 12.9
        // gives 17, at full health.
        SetMaxHealth(maxHealth + health);
        HealToMaxHP();
    }

    public void ShowHpBar(bool val)
    {
        HpBarsGUI.instance.ShowSingleBar(this, val);
    }

    public Vector2 combatBordersOffset
    {
        get
        {
            return m_combatBordersOffset;
        }
    }

    public virtual void AddCondition(Condition condition)
    {
        SetCondition(condition, true);
        // Only ALIVE and DEAD change m_alive; every other condition only sets its flag.
        if (condition == Conditions.ALIVE)
            m_alive = true;

        if (condition == Conditions.DEAD)
            m_alive = false;

        m_dbgConditionsChanged = true;
    }

    public void SetCondition(Condition condition, bool val)
    {
        if (!m_conditions.ContainsKey(condition))
            m_conditions.Add(condition, val);
        else
            m_conditions[condition] = val;

        m_dbgConditionsChanged = true;
    }

    /// <summary>
    /// Indexer assignment also adds missing keys. Unlike SetCondition, it does not mark the debug
    /// list stale and never updates m_alive.
    /// </summary>
    public void SetConditionFast(Condition condition, bool val)
    {
        m_conditions[condition] = val;
    }

    public void RemoveCondition(Condition condition)
    {
        if (m_conditions.ContainsKey(condition))
        {
            // The entry is set to false rather than removed; missing keys are left alone.
            m_conditions[condition] = false;
            m_dbgConditionsChanged = true;
        }
    }

    public bool HaveCondition(Condition condition)
    {
        // A missing key counts as not having the condition.
        return m_conditions.ContainsKey(condition) && m_conditions[condition];
    }

    /// <summary>
    /// Every listed condition must be set. An empty list returns true.
    /// </summary>
    public bool HaveConditions(params Condition[] conditions)
    {
        for (int i = 0; i < conditions.Length; ++i)
            if (!HaveCondition(conditions[i]))
                return false;
        return true;
    }

    /// <summary>
    /// The Remove call only clears the old flag; the following AddCondition is what flips m_alive.
    /// </summary>
    public void SetDead(bool flag)
    {
        if (flag)
        {
            RemoveCondition(Conditions.ALIVE);
            AddCondition(Conditions.DEAD);
        }
        else
        {
            RemoveCondition(Conditions.DEAD);
            AddCondition(Conditions.ALIVE);
        }

    }

    public void SetMaxHealth(int m_maxHp)
    {
        this.m_maxHealth = m_maxHp;
    }

    public void HealToMaxHP()
    {
        m_health = m_maxHealth;

        OnHealthChanged();
    }

    protected virtual void OnSelected()
    {
        if(onSelect != null)
            onSelect(this);
    }

    protected virtual void OnDeselected()
    {
        if(onDeselect != null)
            onDeselect(this);
    }

    public virtual GraphNode unitsGraphNode
    {
        get
        {
            return null;
        }
    }

    public virtual GraphNode terrainGraphNode
    {
        get
        {
            return null;
        }
    }

    public Factions faction
    {
        get
        {
            return m_faction;
        }
    }

    public virtual string localizationId
    {
        get
        {
            return m_nameLocalizationId;
        }
    }

    public float hpBarYOffset
    {
        get
        {
            return m_hpBarYOffset;
        }
    }

    public float hpBarWidth
    {
        get
        {
            return m_hpBarWidth;
        }
    }

    public virtual float radius
    {
        get
        {
            return 0.15f;
        }
    }

    public float baseHealth
    {
        get
        {
            return m_baseHealth;
        }
    }

    public ArmorType armorType
    {
        get
        {
            return m_armorType;
        }
    }
}
