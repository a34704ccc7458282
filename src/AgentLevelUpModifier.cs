/*
 * Scales an agent's max health and damage to the level of the LevelModifier on the same object. A
 * level change, up or down, rescales, heals to full and attaches an effect, and a restore rescales
 * and heals. A loaded level only rescales.
 */
using UnityEngine;

public class AgentLevelUpModifier : LevelUpModifier
{
    private Agent m_agent;
    private const float BONUS_PER_LEVEL = 0.1f;
    protected override void OnEnable()
    {
        base.OnEnable();
        m_agent = GetComponent<Agent>();        
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }
    protected override void OnLvlChanged(LevelModifier lvlModifier)
    {
        base.OnLvlChanged(lvlModifier);                
        UpdateStats(lvlModifier, true);

        GameObject fx = FXManager.instance.CreateFX(FX_TYPE.LVL_UP, m_agent.position);
        // Parented so the effect follows the agent.
        fx.transform.SetParent(m_agent.transform);
        fx.transform.localPosition = new Vector3(0, BONUS_PER_LEVEL, 0);
    }
   
    protected override void OnLvlLoaded(LevelModifier lvlModifier)
    {
        base.OnLvlLoaded(lvlModifier);
        UpdateStats(lvlModifier, false);
    }

    protected override void OnRestoreLvl(LevelModifier lvlModifier)
    {
        base.OnRestoreLvl(lvlModifier);
        UpdateStats(lvlModifier, true);
    }

    private void UpdateStats(LevelModifier lvlModifier, bool withHeal)
    {
        var stats = m_agent.stats;        

        // Health grows by 10% of base per level above 1 and rounds up to a multiple of 10: base 95
        // at level 3 gives 95 × 1.2 = 114, which becomes 120.
        float value = m_agent.baseHealth * (1 + (lvlModifier.currentLvl-1)*BONUS_PER_LEVEL);
        value = Mathf.CeilToInt(value / 10.0f) * 10;
        m_agent.SetMaxHealth((int)value);
        
        if(withHeal)
        {
            m_agent.HealToMaxHP();
        }
        
        // Damage uses the same growth but is truncated: base 12 at level 4 gives 15.6, which is
        // set as 15.
        float damage = m_agent.baseDamageData.baseDamage * (1 + (lvlModifier.currentLvl-1)*BONUS_PER_LEVEL);        
        m_agent.damageData.SetDamage((int)damage);

        MainGUI.instance.UpdateCurrentInfoGUI();
    }
}
