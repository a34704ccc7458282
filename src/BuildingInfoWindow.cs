/*
 * Tooltip for a building with a name, a description and an optional price; its height adds the
 * name and price blocks to the base text height.
 */
using UnityEngine;

public class BuildingInfoWindow : BaseInfoWindow
{
    [SerializeField]
    private BuildingPriceGUI m_priceGUI;

    [SerializeField]
    private TMPro.TextMeshProUGUI m_name;

    RectTransform m_infoRT;
    RectTransform m_nameRT;
    RectTransform m_priceRT;

    

    /// <summary>
    /// Caches the RectTransforms that GetSize reads, so UpdateSize works only after this object has
    /// been enabled.
    /// </summary>
    void OnEnable()
    {
        m_infoRT = m_info.GetComponent<RectTransform>();
        m_nameRT = m_name.GetComponent<RectTransform>();
        m_priceRT = m_priceGUI.GetComponent<RectTransform>();
    }

    public void ShowPrice(PriceData price)
    {
        if (price != null)
        {
            m_priceGUI.SetPrice(price.gold, price.stone, price.wood);
            m_priceGUI.Show(Vector3.zero, 0, false);
        }
        else
        {
            m_priceGUI.Hide();
        }
    }

    public void ShowName(string name)
    {
        m_name.text = name;
    }

    protected override Vector2 GetSize()
    {
        Vector2 size = base.GetSize();
        // E.g. text preferredHeight 40, name 20 and price 30 give 40 + 10 + 20 + 30 + 10 = 110.
        size.y += m_nameRT.sizeDelta.y + m_priceRT.sizeDelta.y + 10;
        return size;
    }
}
