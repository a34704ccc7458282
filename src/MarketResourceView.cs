/*
 * Shows or hides a market's resource display, tagged with a special resource type, where each bar
 * shows one randomly chosen child.
 */
using System.Collections.Generic;
using UnityEngine;

public class MarketResourceView : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> m_bars = new List<GameObject>();
    [SerializeField]
    private SpecialResourcesType m_type;

    public void ShowRandomResorces()
    {
        gameObject.SetActive(true);
        foreach (GameObject bar in m_bars) {
            // Integer Random.Range excludes the maximum, so the index runs 0..childCount-1; a bar
            // with no children shows nothing.
            int childIndex = UnityEngine.Random.Range(0, bar.transform.childCount);
            for (int i = 0; i < bar.transform.childCount; i++) {
                bar.transform.GetChild(i).gameObject.SetActive(childIndex == i);
            }
        }
    }
    public void HideResorces()
    {
        gameObject.SetActive(false);
    }
    public SpecialResourcesType type { get => m_type;}
}
