/*
 * Feeds the market's current bonus into m_bonus, which the inherited mood multiplies by 1 + bonus,
 * and recomputes the mood whenever the bonus changes.
 */
using UnityEngine;

public class MarketMoodModifier : BuildingMoodModifier
{
    private Market m_market;
    protected override void OnEnable()
    {
        base.OnEnable();
        m_market = GetComponent<BaseBuilding>() as Market;
        m_bonus = m_market.currentBonus;
        m_market.onBonusUpdated += OnBonusUpdated;
    }

    private void OnBonusUpdated()
    {
        m_bonus = m_market.currentBonus;
        UpdateMood();        
    }

    

    protected override void OnDisable()
    {
        base.OnDisable();
        m_market.onBonusUpdated -= OnBonusUpdated;
    }
}
