/*
 * Info block in a grid with a description and a price: Show activates the block and its price
 * display, and most other calls forward to the price GUI.
 */
using UnityEngine;
using TMPro;

public class InfoInGrid : MonoBehaviour
{
    [SerializeField]
    private GameObject m_description;

    [SerializeField]
    private BuildingPriceGUI m_priceGUI;

    private LocalizedText m_localized;

    public void Show()
    {
        gameObject.SetActive(true);
        m_priceGUI.Show(Vector3.zero, 0, false);
        // The LocalizedText is fetched lazily on the first Show, so SetLocalizeId works only after
        // Show has run once.
        if (m_localized == null)
        {
            m_localized = m_description.GetComponent<LocalizedText>();
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void HidePrice()
    {
        m_priceGUI.Hide();
    }

    public void NoMoneyBlink()
    {
        m_priceGUI.NoMoneyBlink();
    }

    /// <summary>
    /// showPlus defaults to false and is passed unchanged to the price GUI.
    /// </summary>
    public void SetPrice(float gold, float stone, float wood, bool showPlus = false)
    {
        m_priceGUI.SetPrice(gold, stone, wood, showPlus);
    }

    public void SetLocalizeId(string id)
    {
        m_localized.SetId(id);
    }

    public void ShowLvlUpPrice(params BaseBuilding[] buildings)
    {
        m_priceGUI.ShowLvlUpPrice(buildings);
    }

    public void ShowDisassemblePrice(params BaseBuilding[] buildings)
    {
        m_priceGUI.ShowDisassemblePrice(buildings);
    }

    public void ShowRepairPrice(BaseBuilding building)
    {
        m_priceGUI.ShowRepairPrice(building);
    }
}
