/*
 * Charges a siege tower a tenth of its gold price per minute while it is built, alive and it is
 * daytime.
 */
using UnityEngine;

public class TrebuchetResourceModifier : BaseAgentResourceModifier
{
    private TowerSiege m_towerSiege;

    protected override void OnEnable()
    {
        base.OnEnable();

        m_towerSiege = (TowerSiege)m_baseAgent;

        m_baseAmmountPerMinute = -m_towerSiege.GetComponent<PriceHolder>().price.gold / 10f;
    }

    protected override bool UpdateChangeResource()
    {
        bool changed = base.UpdateChangeResource();

        // Clears HUNGRY right after the base class may have set it, so a failed charge never
        // leaves the tower hungry.
        m_baseAgent.RemoveCondition(Conditions.HUNGRY);

        return changed;
    }

    public override bool active
    {
        get
        {
            return m_towerSiege.built && base.active;
        }

        set
        {
            base.active = value;
        }
    }
}
