/*
 * Lists special-resource products for one Market and keeps a single product selected. SetMarket
 * must run first: it finds the parent MarketResourcesGUI and stores the market, and UpdateInfo
 * does nothing until then. UpdateInfo shows products that have free stock or are the market's
 * chosen resource, shows the NONE entries, and selects either the chosen resource or the empty
 * entry. Selection changes are reported to MarketResourcesGUI with the product's icon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpecialResMarketMenu : MonoBehaviour
{
	[SerializeField]
	List<ProductMenuElement> m_products = new List<ProductMenuElement>();

	ProductMenuElement 	   m_currentSelected;	

	Market 				   m_market;

	MarketResourcesGUI     m_marketResGUI;

	void OnEnable()
	{
		UpdateInfo();
	}

	public void SetMarket(Market market)
	{
		if(m_marketResGUI == null)
		{
			m_marketResGUI = GetComponentInParent<MarketResourcesGUI>();
		}

		m_market = market;

		SetSelectedRes(m_market.currentResourceType);
	}

	public void UpdateInfo()
	{
		if(m_market == null)
		{
			return;
		}

		foreach(ProductMenuElement elem in m_products)
		{
			if(elem.type != SpecialResourcesType.NONE)
			{
				ResourceManager.SpecialResourceData realData = ResourceManager.instance.GetSpecResData(elem.type);
				// The market's chosen product stays visible even with no free stock and carries
				// the selection highlight.
				bool hideElement = m_market.specialResourceChosen && elem.type == m_market.currentResourceType;
				elem.gameObject.SetActive(realData.haveFree || hideElement);

				if(hideElement)
				{
					elem.ShowSelection();
				}
				else
				{
					elem.HideSelection();
				}
			}
		}

		ShowEmpty();

		// If nothing is chosen, NONE is selected, and SelectEmpty then marks the empty entry.
		SetSelectedRes(m_market.specialResourceChosen ? m_market.currentResourceType : SpecialResourcesType.NONE);

		if(m_market.specialResourceChosen == false)
		{
			SelectEmpty();
		}
	}

	public void SetSelectedRes(SpecialResourcesType type)
	{
		// Reselecting the current type returns early, so MarketResourcesGUI is not notified again.
		if(m_currentSelected != null && m_currentSelected.type == type)
		{
			return;
		}

		if(m_currentSelected != null)
		{
			m_currentSelected.ForceHideSelection();
		}

		// No early exit: if several elements share the type, the last one becomes selected.
		foreach(ProductMenuElement elem in m_products)
		{
			if(elem.type == type)
			{
				m_currentSelected = elem;
				m_currentSelected.ShowSelection();
				m_marketResGUI.ResourceSelected(m_currentSelected.type);
				m_marketResGUI.SetProductIcon(m_currentSelected.icon == null ? null : m_currentSelected.icon.sprite);
			}
		}
	}

	public bool IsSelected(SpecialResourcesType type)
	{
		return m_currentSelected != null && m_currentSelected.type == type;
	}

	void ShowEmpty()
	{
		foreach(ProductMenuElement p in m_products)
		{
			if(p.type == SpecialResourcesType.NONE)
			{
				p.gameObject.SetActive(true);
			}
		}
	}

	void SelectEmpty()
	{
		foreach(ProductMenuElement p in m_products)
		{
			if(p.type == SpecialResourcesType.NONE)
			{
				// Marks the NONE entry selected without notifying MarketResourcesGUI, unlike
				// SetSelectedRes.
				m_currentSelected = p;
				p.ShowSelection();
				return;
			}
		}
	}

	public Sprite GetProductSprite()
	{
		if(m_currentSelected == null || m_currentSelected.icon == null)
		{
			return null;
		}

		return m_currentSelected.icon.sprite;
	}
}
