/*
 * Market section of a building info panel. It shows sunstone output and mood while the market
 * works, and lets the player pick a special resource through a product slot and a products menu.
 * Show binds the market, closes the menu and refreshes. ResourceSelected changes the traded
 * resource and refreshes. The slot handlers show a hint, and they highlight the slot or open the
 * menu only while the market works.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MarketResourcesGUI : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_goldText;
    [SerializeField]
    private TextMeshProUGUI m_moodText;
    [SerializeField]
    private SpecialResMarketMenu m_productsMenu;
    [SerializeField]
    private GameObject m_productPlaceBorder;
    [SerializeField]
    private GameObject m_productPlaceEmpty;
    [SerializeField]
    private Image m_productPlaceIcon;
    [SerializeField]
    private GameObject m_info;
    [SerializeField]
    private GameObject m_noSpecResInfo;

    private SpecialResourceIconGUI m_currentSelected;
    private Market m_market;
    private List<SpecialResourceIconGUI> m_resources = new List<SpecialResourceIconGUI>();

    protected BuildingInfoGUI m_buildingInfoGUI;

    public void Show(Market market)
    {
        m_market = market;
        m_buildingInfoGUI = this.GetComponentInParent<BuildingInfoGUI>();
        m_productsMenu.gameObject.SetActive(false);
        m_productsMenu.SetMarket(m_market);
        FindRes();
        
        UpdateInfo();
        m_productPlaceBorder.SetActive(false);
    }

    public void UpdateInfo()
    {
        // Does nothing until Show has bound a market.
        if(m_market == null)
        {
            return;
        }
                
        m_productsMenu.UpdateInfo();
        m_goldText.gameObject.SetActive(m_market.isWorking);
        m_moodText.gameObject.SetActive(m_market.isWorking);

        m_goldText.text =  Localization.GetText("name_sunstone") + " <sprite name=ic_gold> " + m_market.resourceModifier.ammountPerMinute;
        m_moodText.text = Localization.GetText("name_mood") + " <sprite name=mood_ok> "+ m_market.moodModifier.currentMood;

        // The hint shows while workers are in place but no special resource has been chosen.
        m_info.SetActive(m_market.haveWorkersInPlace && !m_market.specialResourceChosen);

        if(m_market.currentResourceType == SpecialResourcesType.NONE)
        {
            // With no resource chosen, a notice appears when the resource manager reports no free
            // special resource.
            m_noSpecResInfo.SetActive(!ResourceManager.instance.HaveFreeSpecResource());
        }
        else
        {
            m_noSpecResInfo.SetActive(false);
        }
    }

    public void ResourceSelected(SpecialResourcesType type)
    {
        // The trading resource is reset first. NONE leaves it reset, frees the worker in slot 0 if
        // there is one, and closes the menu.
        m_market.ResetTradingRes();

        if (type == SpecialResourcesType.NONE)
        {
            if(m_market.haveWorkersInPlace)
            {
                m_market.GetComponent<WorkingPlace>().FreeWorkerInPlace(0);
            }            
            m_productsMenu.gameObject.SetActive(false);
        }
        else
        {
            m_market.SetTradingRes(type);
        }

        UpdateInfo();
    }

    public void SetProductIcon(Sprite sprite)
    {
        // A null sprite shows the empty-slot placeholder instead of an icon.
        if(sprite == null)
        {
            m_productPlaceEmpty.SetActive(true); 
            m_productPlaceIcon.gameObject.SetActive(false);
        }
        else
        {
            m_productPlaceIcon.sprite = sprite;
            m_productPlaceEmpty.SetActive(false);
            m_productPlaceIcon.gameObject.SetActive(true);
        }
    }

    public void ProductPlaceOver()
    {
        if (m_market.isWorking)
        {
            m_productPlaceBorder.SetActive(true);
        }       

        // The hint shows even when the market is not working; only the border depends on
        // isWorking.
        InfoWindow.instance.ShowMenuButtonInfo((Vector2)m_buildingInfoGUI.GetPosForInfo(m_productPlaceEmpty), new Vector2(1,1), "market_choose_product_info");
    }

    public void ProductPlaceOut()
    {
        if (m_market.isWorking)
        {
            m_productPlaceBorder.SetActive(false);
        }
        InfoWindow.instance.HideInfo();
    }

    public void ProductPlaceClick()
    {
        if(m_market.isWorking)
        {
            m_productsMenu.gameObject.SetActive(!m_productsMenu.gameObject.activeSelf);
        }
    }

    private void FindRes()
    {
        // Children are gathered only while the list is empty, and GetComponentsInChildren without
        // arguments skips inactive ones.
        if(m_resources.Count == 0)
        {
            m_resources = new List<SpecialResourceIconGUI>(GetComponentsInChildren<SpecialResourceIconGUI>());
        }
    }
}
