/*
 * Wood popup showing the stock against its limit as whole numbers. The production label is built
 * from a local value of 0, so it always reads the wood icon followed by 0.
 */
using UnityEngine;
using TMPro;

public class StatWoodDetailsInfoWindow : BaseStatDetailsInfoWindow
{
    [SerializeField]
    private TextMeshProUGUI m_produced;

    [SerializeField]
    private TextMeshProUGUI m_limit;

    public override void Show()
    {
        base.Show();

        int prod = 0;
        m_produced.text = "<sprite name=\"ic_wood\">" + (prod > 0 ? (prod.ToString() + " / min") : ("0"));

        m_limit.text = ((int)ResourceManager.instance.wood).ToString() + "/" + ((int)ResourceManager.instance.woodLimit).ToString();
    }
}
