/*
 * Grid-button tooltip with a price block under the text; its height adds the price block's height
 * plus 5 to the base text height.
 */
using UnityEngine;

public class GridButtonInfoWindow : BaseInfoWindow
{
    [SerializeField]
    private BuildingPriceGUI m_priceGUI;

    public void ShowPrice(float gold, float stone, float wood)
    {
        m_priceGUI.SetPrice(gold, stone, wood);
        m_priceGUI.Show(Vector3.zero, 0, false);
    }

    public void NoMoneyBlink()
    {
        m_priceGUI.NoMoneyBlink();
    }

    protected override Vector2 GetSize()
    {
        Vector2 size = base.GetSize();
        size.y += m_priceGUI.GetComponent<RectTransform>().sizeDelta.y + 5;
        return size;
    }
}
