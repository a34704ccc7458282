/*
 * Formats a building cost as a line of wood, stone and gold sprites with amounts in a TextMeshPro
 * label, and shows or hides the panel object. Each public price method collects gold, stone and
 * wood totals from a different source and hands them to SetPrice, which rebuilds the text from
 * scratch. The build price comes from BuildingManager, and upgrade prices are summed over the
 * buildings passed. Repair and disassembly amounts are halved.
 */
using UnityEngine;
using TMPro;

public class BuildingPriceGUI : MonoBehaviour 
{
    [SerializeField] private TextMeshProUGUI m_price;

    private RectTransform m_transform;

    private Animator m_anim;

    void OnEnable()
    {
        m_transform = GetComponent<RectTransform>();
        m_anim = GetComponent<Animator>();
    }

    public void SetBuildingType(BuildingType type)
    {
        PriceData p = BuildingManager.instance.GetPrice(type);

        SetPrice(p.gold, p.stone, p.wood);
    }

    /// <summary>
    /// Sums the next-level price of every building passed, so a multi-selection shows one combined
    /// upgrade cost; with no arguments all totals stay zero and the label ends up empty.
    /// </summary>
    public void ShowLvlUpPrice(params BaseBuilding[] buildings)
    {
        float gold = 0;
        float stone = 0;
        float wood = 0;

        for (int i = 0; i < buildings.Length; i++)
        {
            PriceData p = buildings[i].nextLvlPrice;
            gold += p.gold;
            stone += p.stone;
            wood += p.wood;
        }

        SetPrice(gold, stone, wood);
    }

    public void ShowRepairPrice(BaseBuilding building)
    {
        PriceData p = building.buildingLevel.GetComponent<PriceHolder>().price;
        // Repair costs half of the current level's price, so a gold price of 100 shows as 50.
        SetPrice(p.gold*0.5f, p.stone*0.5f, p.wood*0.5f);
    }

    public void Show(Vector3 position, float offset, bool hidePrice = false)
    {
        this.gameObject.SetActive(true);
        m_price.gameObject.SetActive(!hidePrice);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears the text first so old amounts never linger. Zero amounts are skipped, the int cast
    /// truncates toward zero, and a plus sign is added only to positive amounts when showPlus is
    /// set. For example, wood 10, stone 0 and gold -5.7 with showPlus give the wood sprite with +10
    /// followed by the gold sprite with -5.
    /// </summary>
    public void SetPrice(float gold, float stone, float wood, bool showPlus = false)
    {
        m_price.text = "";
        if (wood != 0)
            m_price.text += "<sprite name=ic_wood> " + ((showPlus && wood > 0) ? "+" : "") + ((int)wood).ToString();
        if (stone != 0)
            m_price.text += " <sprite name=ic_stone> " + ((showPlus && stone > 0) ? "+" : "") + ((int)stone).ToString();
        if (gold != 0)
            m_price.text += " <sprite name=ic_gold> " + ((showPlus && gold > 0) ? "+" : "") + ((int)gold).ToString();
    }

    /// <summary>
    /// Half of each building's price is summed and shown with showPlus, so the amounts carry a plus
    /// sign.
    /// </summary>
    public void ShowDisassemblePrice(params BaseBuilding[] buildings)
    {
		float gold = 0f;
		float stone = 0f;
		float wood = 0f;

		for (int i = 0; i < buildings.Length; i++)
        {
            BuildingPrice p = buildings[i].GetPrice(buildings[i].buildingStats);
            
			gold += p.price * 0.5f;
            stone += p.stone * 0.5f;
            wood += p.wood * 0.5f;
		}


        SetPrice(gold, stone, wood, true);
    }

    public void NoMoneyBlink()
    {
        // m_anim is assigned only in OnEnable, so the object must have been enabled at least once
        // before this trigger can fire.
        m_anim.SetTrigger("no_money");
    }
}
