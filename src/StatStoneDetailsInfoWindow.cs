/*
 * Stone popup showing per-minute production, or a plain 0 when it is not positive, and the stock
 * against its limit cast to whole numbers, e.g. 12.9 of 100 shows as 12/100.
 */
using UnityEngine;
using TMPro;

public class StatStoneDetailsInfoWindow : BaseStatDetailsInfoWindow
{
    [SerializeField]
    private TextMeshProUGUI m_produced;

    [SerializeField]
    private TextMeshProUGUI m_limit;

    public override void Show()
    {
        base.Show();

        float prod = ResourceModifier.GetModificationsAmmount(ResourceType.STONE, true);
        m_produced.text = "<sprite name=\"ic_stone\">" + (prod > 0 ? (prod.ToString() + " / min") : ("0"));

        m_limit.text = ((int)ResourceManager.instance.stone).ToString() + "/" + ((int)ResourceManager.instance.stoneLimit).ToString();
    }
}
