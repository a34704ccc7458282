/*
 * Groups placed markets into areas and gives each market a bonus equal to the number of other
 * markets in its area. While a market is inspected, Update previews every frame the bonus it would
 * get, using m_currentAreas, the indices of areas within reach. PlaceMarket merges those areas,
 * and RemoveMarket rebuilds what remains by re-placing its markets one at a time through
 * LoadMarket.
 */
using UnityEngine;
using System.Collections.Generic;

public class MarketsBonusAreaManager : MonoBehaviour
{
    private static MarketsBonusAreaManager m_instance;
    public static MarketsBonusAreaManager instance { get => m_instance;}

    private List<List<Market>> m_areas = new List<List<Market>>();
    private Market m_inspectedMarket;
    private List<int> m_currentAreas = new List<int>();

    void Start()
    {
        // The singleton is set in Start, so instance is null until then.
        m_instance = this;
    }

    private void Update()
    {
        UpdateInspectedMarket();
    }

    //===========================================================================================

    public void SetInspectedMarket(Market market)
    {
        m_inspectedMarket = market;
    }

    public void ResetInspectedMarket()
    {
        // ResetBonus reads m_inspectedMarket, so it runs only when one is set.
        if (m_inspectedMarket != null) {
            ResetBonus();
        }
        m_inspectedMarket = null;
        m_currentAreas.Clear();
    }

    public void RemoveMarket(Market market)
    {
        // Only the first area holding the market is changed; an emptied area is dropped and any
        // other is rebuilt, since removing a market may split it.
        for (int i = 0; i < m_areas.Count; i++)
        {
            if (m_areas[i].Contains(market)) {
                m_areas[i].Remove(market);
                if (m_areas[i].Count == 0) {
                    m_areas.RemoveAt(i);
                } else {
                    RecalculateArea(i);
                }
                return;
            }
        }
    }

    public void PlaceMarket(Market market)
    {
        if (m_currentAreas.Count == 0) {
            m_areas.Add(new List<Market> { market });
            market.UpdateBonus(0);
        } else if (m_currentAreas.Count == 1) {
            m_areas[m_currentAreas[0]].Add(market);
        } else {
            // Areas merge into the lowest index; m_currentAreas is ascending, so removing from the
            // highest index down keeps the other indices valid. Example: touching areas of 2 and 3
            // markets plus the new one give 6 markets, each with bonus 5.
            m_areas[m_currentAreas[0]].Add(market);
            for (int i = m_currentAreas.Count - 1; i > 0; i--)
            {
                m_areas[m_currentAreas[0]].AddRange(m_areas[m_currentAreas[i]]);
                m_areas.RemoveAt(m_currentAreas[i]);
                m_currentAreas.RemoveAt(i);
            }
        }
        if (m_currentAreas.Count > 0) {
            m_areas[m_currentAreas[0]].ForEach(x => x.UpdateBonus(m_areas[m_currentAreas[0]].Count - 1));
        }
        ResetInspectedMarket();
    }

    public void LoadMarket(Market market)
    {
        m_inspectedMarket = market;
        FindCurrentAreas();
        PlaceMarket(market);
        ResetInspectedMarket();
    }

    //===========================================================================================

    private void RecalculateArea(int index)
    {
        // The area is taken out first, so LoadMarket matches each market only against other areas
        // and markets already re-placed, which can leave several smaller areas.
        List<Market> area = m_areas[index];
        m_areas.RemoveAt(index);
        foreach (Market market in area)
        {
            LoadMarket(market);
        }
    }

    private void UpdateInspectedMarket()
    {
        if (m_inspectedMarket == null) {
            return;
        }

        // The previous preview is undone before the areas are searched again. The preview is the
        // total count, e.g. touching areas of 2 and 3 markets show 5, the bonus each would get
        // after placement.
        ResetBonus();
        FindCurrentAreas();
        int marketsCount = GetMarketsCountInArea();
        m_inspectedMarket.SetTempBonus(marketsCount);
        if (marketsCount > 0) {
            m_inspectedMarket.SetInBonuseArea(true);
        }
        for (int i = 0; i < m_currentAreas.Count; i++)
        {
            List<Market> market_list = m_areas[m_currentAreas[i]];
            for (int j = 0; j < market_list.Count; j++)
            {
                market_list[j].SetTempBonus(marketsCount);
            }
        }
    }

    private void ResetBonus()
    {
        m_inspectedMarket.SetTempBonus(0);
        m_inspectedMarket.SetInBonuseArea(false);
        for (int i = 0; i < m_currentAreas.Count; i++)
        {
            List<Market> market_list = m_areas[m_currentAreas[i]];
            for (int j = 0; j < market_list.Count; j++)
            {
                // Markets fall back to their placed bonus, area size minus one.
                market_list[j].SetTempBonus(market_list.Count - 1);
            }
        }
    }

    private int GetMarketsCountInArea()
    {
        int count = 0;
        for (int i = 0; i < m_currentAreas.Count; i++)
        {
            count += m_areas[m_currentAreas[i]].Count;
        }
        return count;
    }

    private void FindCurrentAreas()
    {
        m_currentAreas.Clear();
        for (int i = 0; i < m_areas.Count; i++)
        {
            List<Market> market_list = m_areas[i];
            for (int j = 0; j < market_list.Count; j++)
            {
                // An area counts once, at its first market closer than twice the inspected
                // market's bonus radius; indices come out ascending.
                if (Vector3.Distance(market_list[j].position, m_inspectedMarket.position) < m_inspectedMarket.bonusRadius * 2) {
                    m_currentAreas.Add(i);
                    break;
                }
            }
        }
    }
}
