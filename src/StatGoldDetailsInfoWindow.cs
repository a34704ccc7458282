/*
 * Gold detail popup listing positive income, troop and siege spending per minute and their sum,
 * tinted red when negative. It also shows the stock against its limit and a no-gold message at
 * zero gold; GetSize adds that message's height plus 5 units while it is shown.
 */
using UnityEngine;
using TMPro;
using Tools;

public class StatGoldDetailsInfoWindow : BaseStatDetailsInfoWindow
{
    [Space(10)]
    [SerializeField]
    private TextMeshProUGUI m_total;

    [SerializeField]
    private TextMeshProUGUI m_income;

    [SerializeField]
    private TextMeshProUGUI m_army;

    [SerializeField]
    private TextMeshProUGUI m_siege;

    [SerializeField]
    private TextMeshProUGUI m_limit;

    [Space(10)]
    [SerializeField]
    private GameObject m_noGoldMsg;

    private void OnEnable()
    {
        m_noGoldMsg.SetActive(ResourceManager.instance.gold == 0);
    }

    public override void Show()
    {
        base.Show();

        // Income is truncated to an int before display and before it joins the total, e.g. 10.7
        // counts as 10.
        int income = (int)ResourceModifier.GetModificationsAmmount(ResourceType.GOLD, true);
        // Non-positive income shows as a plain 0 with no leading space.
        m_income.text = "<sprite name=\"ic_gold\">" + (income > 0 ? " " + income.ToString() + " / min" : "0");

        float army = ResourceModifier.GetModificationsAmmount(ResourceType.GOLD, ResourceSourceCategory.MILITARY_TROOPS_SPENDING);
        float siege = ResourceModifier.GetModificationsAmmount(ResourceType.GOLD, ResourceSourceCategory.MILITARY_SIEGE_SPENDING);

        m_army.text = "<sprite name=\"ic_gold\">" + (army.ToString() + " / min");
        m_siege.text = "<sprite name=\"ic_gold\">" + (siege.ToString() + " / min");

        float total = income + army + siege;
        // E.g. income 10, army -8.5 and siege -3 sum to -1.5, which is cast to -1 and tinted red.
        m_total.text = (total < 0 ? ("<color=#ff0000>") : ("")) + "<sprite name=\"ic_gold\">" + ((int)total).ToString() + " / min";

        m_limit.text = ((int)ResourceManager.instance.gold).ToString() + "/" + ((int)ResourceManager.instance.goldLimit).ToString();

        m_noGoldMsg.SetActive(ResourceManager.instance.gold == 0);
    }

    protected override Vector2 GetSize()
    {
        Vector2 size = base.GetSize();
        if(m_noGoldMsg.activeSelf)
        {
            size.y += m_noGoldMsg.GetComponent<RectTransform>().rect.height;
            size.y += 5;
        }

        return size;
    }
}
