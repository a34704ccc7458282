/*
 * Food detail popup showing per-minute production, workers' eating and their sum, the stock
 * against its limit, and a no-food message when the stock is exactly zero. The message is
 * refreshed on enable and on Show, and GetSize adds its height plus 5 units while it is active.
 */
using UnityEngine;
using TMPro;

public class StatFoodDetailsInfoWindow : BaseStatDetailsInfoWindow
{
    [Space(10)]
    [SerializeField]
    private TextMeshProUGUI m_total;

    [SerializeField]
    private TextMeshProUGUI m_produced;

    [SerializeField]
    private TextMeshProUGUI m_eaten;

    [SerializeField]
    private TextMeshProUGUI m_limit;

    [Space(10)]
    [SerializeField]
    private GameObject m_noFoodMsg;

    private void OnEnable()
    {
        m_noFoodMsg.SetActive(ResourceManager.instance.food == 0);
    }

    public override void Show()
    {
        base.Show();

        // The figures are computed only while this window's own GameObject is active.
        if(gameObject.activeSelf)
        {
            float prod = ResourceModifier.GetModificationsAmmount(ResourceType.FOOD, true);
            float eaten = ResourceModifier.GetModificationsAmmount(ResourceType.FOOD, ResourceSourceCategory.WORKERS_EATING);

            // Production of zero or less shows as a plain 0.
            m_produced.text = "<sprite name=\"ic_food\">" + (prod > 0 ? (prod.ToString() + " / min") : ("0"));
            m_eaten.text = "<sprite name=\"ic_food\">" + (eaten.ToString() + " / min");
            // The total is a plain sum, e.g. 12 produced and -5 eaten give 7.
            float total = prod + eaten;
            m_total.text = "<sprite name=\"ic_food\">" + (total.ToString() + " / min");

            m_noFoodMsg.SetActive(ResourceManager.instance.food == 0);

            // The int casts truncate both values, e.g. 37.8 food shows as 37.
            m_limit.text = ((int)ResourceManager.instance.food).ToString() + "/" + ((int)ResourceManager.instance.foodLimit).ToString();
        }
    }

    protected override Vector2 GetSize()
    {
        Vector2 size = base.GetSize();

        if(m_noFoodMsg.activeSelf)
        {
            size.y += m_noFoodMsg.GetComponent<RectTransform>().rect.height;
            size.y += 5;
        }

        return size;
    }
}
