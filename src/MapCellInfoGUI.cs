/*
 * Info panel for one map cell. It lists the cell's resources, level, mood and attacker block, and
 * offers a capture button priced in wood. Show binds the cell, rebuilds the resource rows,
 * refreshes the price and state, and finally sizes the window to what is visible. UpdateInfo
 * re-checks whether capture is allowed. CaptureCell spends the price, explores and captures the
 * cell, then refreshes.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MapCellInfoGUI : InfoGUI
{
    [SerializeField]
    private GameObject m_resourceInfoPref;
    [SerializeField]
    private GameObject m_resourceInfoContener;
    [SerializeField]
    private TMP_Text m_buildingsInfo;
    [SerializeField]
    private Button m_captureButton;
    [SerializeField]
    private TMP_Text m_captureButtonText;
    [SerializeField]
    private TextMeshProUGUI m_iconstText;
    [SerializeField]
    private LevelGUI m_levelGUI;
    [SerializeField]
    private GameObject m_blockAttackers;

    [SerializeField]
    private List<ResourceIcon> m_iconsPref = new List<ResourceIcon>();
    [SerializeField]
    [Space(10)]
    private RectTransform m_resoursesIconsContaner;

    private int m_baseCapturePrice = 40;
    private int m_capturePrice = 25;
    private List<GameObject> m_resInfos = new List<GameObject>();

    private MapCell m_currentCell;

    private LocalizedText m_localizedText;

    public void Show(MapCell cell)
    {
        // On the first Show, the localized caption is looked up and subscribed to once, so the
        // price label is rebuilt whenever the caption text changes.
        if(m_localizedText == null)
        {
            m_localizedText = m_captureButtonText.GetComponent<LocalizedText>();
            m_localizedText.onTextLocalized += OnTextLocalized;
        }

        m_isShown = true;

        gameObject.SetActive(true);
        m_currentCell = cell;

        m_levelGUI.Show(m_currentCell.GetComponent<LevelModifier>(), m_currentCell.GetComponent<CellMoodModifier>());
        UpdateResIcons();
        UpdateButtons();
        ShowPrice();
        UpdateInfo();
        m_blockAttackers.SetActive(m_currentCell.blockedAttackers);

        // Sizing runs last because it reads the row count, the button visibility and the
        // attacker-block text set above.
        UpdateSize();
    }

    private void OnTextLocalized()
    {
        ShowPrice();
    }

    private void UpdateResIcons()
    {
        // Old rows are destroyed before the rebuild, so rows never pile up across Show calls.
        m_resInfos.ForEach(x => Destroy(x));
        m_resInfos.Clear();

        foreach (var res in m_currentCell.resources)
        {
            // The easy neutrals, castle place and terrain slope entries get no row from the list.
            // An easy-neutrals row is added only when neutrals occupy the cell.
            if (res.type != ResourceType.NEUTRALS_EASY && res.type != ResourceType.CASTLE_PLACE && res.type != ResourceType.TERRAIN_SLOPE)
            {
                CreateInfo(res.type);
            }
        }

        if (m_currentCell.occupiedNeutrals)
        {
            CreateInfo(ResourceType.NEUTRALS_EASY);
        }
    }

    private void CreateInfo(ResourceType type)
    {
        var resInfoObj = GameObject.Instantiate<GameObject>(m_resourceInfoPref);
        var resInfo = resInfoObj.GetComponent<ResourceInfo>();
        resInfo.Init(type);
        resInfoObj.transform.SetParent(m_resourceInfoContener.transform);
        // SetParent keeps the world scale by default, so the local scale is reset to one.
        resInfoObj.transform.localScale = Vector3.one;
        m_resInfos.Add(resInfoObj);
    }

    private void UpdateSize()
    {
        var sizeDelta = m_resourceInfoContener.GetComponent<RectTransform>().sizeDelta;
        // Container height is the row height times the row count; for example, 3 rows of 30 give
        // 90.
        sizeDelta.y = m_resourceInfoPref.GetComponent<RectTransform>().sizeDelta.y * m_resInfos.Count;
        m_resourceInfoContener.GetComponent<RectTransform>().sizeDelta = sizeDelta;

        var blockAttackersSize = m_blockAttackers.GetComponent<RectTransform>().sizeDelta;
        blockAttackersSize.y = m_blockAttackers.GetComponent<TMP_Text>().preferredHeight;
        m_blockAttackers.GetComponent<RectTransform>().sizeDelta = blockAttackersSize;
        
        var sizeWindow = GetComponent<RectTransform>().sizeDelta;
        // Window height is the level panel plus the rows plus 15. Add the button height plus 5
        // when the button shows, and the block text height plus 5 when attackers are blocked. For
        // example, 100 + 90 + 15 + 40 + 5 = 250 with only the button shown.
        sizeWindow.y = m_levelGUI.GetComponent<RectTransform>().sizeDelta.y + sizeDelta.y + 15;
        if(m_captureButton.gameObject.activeSelf)
        {
            sizeWindow.y += m_captureButton.GetComponent<RectTransform>().sizeDelta.y + 5;
        }
        if (m_currentCell.blockedAttackers)
        {
            sizeWindow.y += blockAttackersSize.y + 5;
        }
        GetComponent<RectTransform>().sizeDelta = sizeWindow;
    }    

    private void ShowPrice()
    {        
        // The price grows by 40 for each captured cell beyond the first; with 3 cells captured it
        // is 40 + 2 * 40 = 120.
        m_capturePrice = m_baseCapturePrice + ((Map.instance.capturedArea.cellsCount - 1) * 40);
        m_captureButtonText.text = m_localizedText.text + " <sprite name=\"ic_wood\">" + m_capturePrice;
    }

    private void UpdateButtons()
    {
        if (m_currentCell.captured)
        {            
            m_captureButton.gameObject.SetActive(false);
        }
        else
        {            
            m_captureButton.gameObject.SetActive(true);
        }
    }

    public override void Hide()
    {
        base.Hide();
        m_currentCell = null;
        m_isShown = false;        
    }

    public void CaptureCell()
    {
        // Spends the price from the last ShowPrice call.
        ResourceManager.instance.SpendWood(m_capturePrice);
        m_currentCell.Explore();
        m_currentCell.Capture();
        UpdateInfo();
        UpdateButtons();
    }

    public override void UpdateInfo()
    {
        base.UpdateInfo();
        bool isDay = SunAndMoon.instance.isDay;

        bool canCapture = isDay && Castle.instance != null && m_currentCell != null && !m_currentCell.captured && !m_currentCell.occupiedNeutrals && !m_currentCell.blockedAttackers;
        // Capture needs daytime, a castle, and a cell that is uncaptured and free of neutrals and
        // blockers. It also needs enough wood unless free building is on.
        m_captureButton.interactable = canCapture && (Game.instance.freeBuilding || ResourceManager.instance.wood >= m_capturePrice);
        m_levelGUI.UpdateInfo();
    }

    private void UpdateIcons()
    {
        foreach (Transform child in m_resoursesIconsContaner.transform)
        {
            Destroy(child.gameObject);
        }

        m_resoursesIconsContaner.DetachChildren();
    }
}
