/*
 * Shows one unit type as an icon in a building's info panel. When it is bound to a barrack and has
 * a price label, it acts as a buy button, and Update rechecks every frame whether the player can
 * pay. With recruit data set, it shows training progress by scaling the progressor vertically.
 * Hovering opens an info window built from the barrack's name, price and stats for this unit type.
 */
using UnityEngine;
using TMPro;

public class UnitIconGUI : MonoBehaviour
{
    public AgentType m_squadType = AgentType.ARCHER;
    public GameObject m_selection;
    public Transform m_progressor;

    [SerializeField]
    private string m_descriptionID;
    [SerializeField]
    private TMP_Text countText;
    [SerializeField]
    private TMP_Text priceText;
    public MilitaryBuilding barrack;

    private RecruitData m_recruitData;
    private bool m_isBuyUnitButton = false;
    private float m_price;
    private BuildingInfoGUI m_buildingInfoGUI;


    /// <summary>
    /// Free-building mode skips the gold check.
    /// </summary>
    public bool canBuyUnit { get { return Game.instance.freeBuilding || ResourceManager.instance.gold >= m_price; } }

    void OnEnable()
    {
        ShowSelection(false);
        // Cached on enable and used by MouseOver to place the info window.
        m_buildingInfoGUI = GetComponentInParent<BuildingInfoGUI>();
    }

    public void InitUnitButtons()
    {
        
        // Only icons with both a barrack and a price label become buy buttons. The rest keep
        // m_isBuyUnitButton false, so Update never touches their Button3D.
        if (barrack && priceText)
        {
            m_isBuyUnitButton = true;
            GetComponent<Button3D>().interactable = canBuyUnit;
            UpdateUnitsCount();
        }
    }

    public void SetRecruitData(RecruitData recruitData)
    {
        m_recruitData = recruitData;
    }

    public void ShowSelection(bool flag)
    {
        if (m_selection)
        {
            m_selection.SetActive(flag);
        }
    }

    void Update()
    {
        if (m_recruitData != null)
        {
            // trainingPercent becomes the Y scale, so a value of 0.5 fills half the bar's height.
            m_progressor.localScale = new Vector3(1, m_recruitData.trainingPercent, 1);
        }

        if (m_isBuyUnitButton)
        {
            GetComponent<Button3D>().interactable = canBuyUnit;
        }
    }

    public void MouseOver()
    {
        ButtonsHelpData bhd = new ButtonsHelpData();
        bhd.AddKey(KeyCode.Mouse0, Localization.GetText("unit_icon_lmb_help", Language.NULL));
        bhd.AddKey(KeyCode.Mouse1, Localization.GetText("unit_icon_rmb_help", Language.NULL));

        // Localization ids are trimmed before lookup.
        string name = Localization.GetText(barrack.GetUnitLocalizationId(m_squadType).Trim(), Language.NULL);
        PriceData price = barrack.GetUnitPrice(m_squadType);
        StatsInfoData stats = barrack.GetUnitStats(m_squadType);
        InfoWindow.instance.ShowUnitInfo(m_buildingInfoGUI.GetPosForInfo(gameObject), new Vector2(1, 1), Localization.GetText(m_descriptionID.Trim(), Language.NULL), name, price, bhd, stats);
    }

    public void MouseOut()
    {
        InfoWindow.instance.HideInfo();
    }

    public void UpdateUnitsCount()
    {
        countText.text = barrack.GetUnitsCount(m_squadType).ToString();
    }

}
