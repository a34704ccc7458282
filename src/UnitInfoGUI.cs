/*
 * A panel describing the selected unit. Show binds a BaseAgent, subscribes to its health changes,
 * and fills in the name, icon, damage, armor and level, plus the siege and dismiss buttons. Hide
 * unsubscribes and releases the agent. Update keeps the dismiss button in step every frame. Die,
 * Resurrect, Damage, DbgAddExp and the siege kill methods act directly on the shown agent, and all
 * except DbgAddExp do nothing while no agent is shown.
 */
using UnityEngine;
using TMPro;

public class UnitInfoGUI : InfoGUI
{
    [SerializeField]
    private TMP_Text m_name;
    [SerializeField]
    private TMP_Text m_healthVal;
    [SerializeField]
    private SimpleProgressBar m_healtProgressBar;
    [SerializeField]
    private Button3D m_icon3D;
    [SerializeField]
    private LevelGUI m_levelGUI;
    [SerializeField]
    private DamageStatGUI m_damageStatsGUI;
    [SerializeField]
    private ArmorStatGUI m_armorStatsGUI;
    [SerializeField]
    private GameObject m_dismissWorker;

    [Space(10)]
    [SerializeField]
    private GameObject m_killSiegeAgentsButton;

    [SerializeField]
    private GameObject m_killOneSiegeAgentButton;

    private BaseAgent m_baseAgent;
    private LocalizedText m_localizedText;

    public void Show(BaseAgent unit, bool renderIconNow = false)
    {
        gameObject.SetActive(true);

        // The LocalizedText on the name label is looked up once, on first Show.
        if (m_localizedText == null)
        {
            m_localizedText = m_name.GetComponent<LocalizedText>();
        }
        m_isShown = true;

        // The render object is set before the optional immediate render so that render uses this
        // unit.
        m_icon3D.iconRenderObject = unit.iconRenderer;
        if (renderIconNow)
        {
            m_icon3D.RenderIconNow();
        }
        
        // Assigned before AddHpEvent, which subscribes on this agent.
        m_baseAgent = unit;

        AddHpEvent();
        UpdateInfo();
        // Fills in the health text and bar straight away. The argument is ignored because the
        // handler reads m_baseAgent.
        OnHealthChanged(null);

        m_killSiegeAgentsButton.SetActive(unit is SiegeBase);
        m_killOneSiegeAgentButton.SetActive(unit is SiegeBase);

        m_damageStatsGUI.Show(unit);
        m_armorStatsGUI.Show(unit);

        m_localizedText.SetId(unit.localizationId);

        UpdateDismissButton();

        SetLevelModifier();
    }

    public override void Hide()
    {
        // A repeated Hide returns here, so base.Hide and the unsubscribe do not run twice.
        if (!m_isShown)
        {
            return;
        }
        base.Hide();

        // Unsubscribes before the agent reference is cleared, since RemoveHpEvent reads it.
        RemoveHpEvent();
        m_baseAgent = null;
        m_isShown = false;
    }

    public override void UpdateInfo()
    {
        base.UpdateInfo();

        // base.UpdateInfo can run while no agent is shown, so the agent-specific parts are
        // guarded.
        if (m_baseAgent != null)
        {
            m_levelGUI.UpdateInfo();
            m_damageStatsGUI.Show(m_baseAgent);
        }
    }

    protected override void Update()
    {
        base.Update();

        UpdateDismissButton();
    }

    public void Die()
    {
        if (m_baseAgent != null)
        {
            // Clears both protections, then deals damage equal to maxHealth.
            m_baseAgent.godMode = false;
            m_baseAgent.takesMinimalDamage = false;
            m_baseAgent.TakeDamage(new DamageData(m_baseAgent.maxHealth));
        }
    }

    public void Resurrect()
    {
        if (m_baseAgent != null)
        {
            m_baseAgent.Resurrect();
            UpdateInfo();
            OnHealthChanged(m_baseAgent);
        }
    }

    public void Damage()
    {
        if (m_baseAgent != null)
        {
            m_baseAgent.godMode = false;
            // Deals a fixed 20 damage. Only godMode is cleared here; takesMinimalDamage is left as
            // it is.
            m_baseAgent.TakeDamage(new DamageData(20));
        }
    }

    public void KillSiegeAgents()
    {
        if (m_baseAgent != null)
        {
            (m_baseAgent as SiegeBase).KillHelperAgents(onlyOne: false);
        }
    }

    public void KillOneSiegeAgent()
    {
        if (m_baseAgent != null)
        {
            (m_baseAgent as SiegeBase).KillHelperAgents(onlyOne: true);
        }
    }
    
    public void KillAgentsInWay()
    {
    }
   
    public void DismissWorker()
    {
        ((WorkerAgent)m_baseAgent).ResetWork();
        UpdateDismissButton();
        DismissWorkerMouseOut();
    }

    public void DismissWorkerMouseOut()
    {
        InfoWindow.instance.HideInfo();
    }

    public void DismissWorkerMouseOver()
    {
        InfoWindow.instance.ShowMenuButtonInfo(GetPosForInfo(m_dismissWorker), new Vector2(1,1), Localization.GetText("working_place_rmb_help", Language.NULL));
    }

    private void AddHpEvent()
    {
        // Removal in RemoveHpEvent works with a new delegate because delegates compare equal by
        // target and method.
        m_baseAgent.onHealthChanged += new AliveObject.HealthChangedHandler(OnHealthChanged);
    }

    private void RemoveHpEvent()
    {
        m_baseAgent.onHealthChanged -= new AliveObject.HealthChangedHandler(OnHealthChanged);
    }

    void OnHealthChanged(AliveObject aliveObject)
    {
        // Health is truncated for display, so a health of 37.6 with a maxHealth of 50 shows as
        // 37/50 and sets the bar to about 0.75.
        m_healthVal.text = (int)m_baseAgent.health + "/" + m_baseAgent.maxHealth;
        m_healtProgressBar.Set(m_baseAgent.health / m_baseAgent.maxHealth, false);
    }

    private void SetLevelModifier()
    {
        LevelModifier levelModifier = m_baseAgent.GetComponent<LevelModifier>();
        // mm may be null and is passed on as it is.
        MoodModifier mm = m_baseAgent.GetComponent<MoodModifier>();
        if (levelModifier != null)
        {
            m_levelGUI.gameObject.SetActive(true);
 
            m_levelGUI.Show(levelModifier, mm);
        }
        else
            m_levelGUI.gameObject.SetActive(false);
    }

    /// DBG
    public void DbgAddExp()
    {
        LevelModifier levelModifier = m_baseAgent.GetComponent<LevelModifier>();
        if (levelModifier != null)
        {
            levelModifier.AddExp(50);
        }
    }

    private void UpdateDismissButton()
    {
        if (m_baseAgent == null)
            return;
        
        // Shown only for worker agents that lack the WORKER condition.
        m_dismissWorker.SetActive((m_baseAgent is WorkerAgent) && !m_baseAgent.HaveCondition(Conditions.WORKER));
    }

    /// <summary>
    /// Maps a damage type to a sprite name. Any unlisted type falls back to damage_normal.
    /// </summary>
    string GetDamageIcon(DamageType type)
    {
        switch (type)
        {
            case DamageType.ARROW:
                return "damage_arrow";
            case DamageType.NORMAL:
                return "damage_normal";
            case DamageType.PIERCING:
                return "damage_piercing";
            case DamageType.SIEGE:
                return "damage_siege";
            case DamageType.MAGIC:
                return "ic_damage_magic";
            case DamageType.PURE:
                return "ic_damage_pure";
        }

        return "damage_normal";
    }
}
