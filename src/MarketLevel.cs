/*
 * The market's building level holds several model variants. It shows one of them by index and
 * destroys the others.
 */
using System.Collections.Generic;
using UnityEngine;

public class MarketLevel : BuildingLevel
{
    [SerializeField, Space(10f)] List<GameObject> m_marketType = new List<GameObject>();

    public void ShowMarket(int index)
    {
        // An out-of-range index logs a warning and changes nothing.
        if (index < 0 || index >= m_marketType.Count)
        {
            Debug.LogWarning("такого интекса нет");
            return;
        }

        m_marketType.ForEach(x => x.SetActive(false));
        m_marketType[index].SetActive(true);

        // Walks the list while removing from it; i-- re-checks the element that moved into the
        // freed slot. With four variants and index 2, variants 0, 1 and 3 are destroyed and the
        // list ends as just variant 2.
        for (int i = 0; i < m_marketType.Count; i++)
        {
            var m = m_marketType[i];

            if (!m.activeSelf)
            {
                m_marketType.Remove(m);
                m.transform.SetParent(null);
                Destroy(m);

                i--;
            }
        }
    }
}
