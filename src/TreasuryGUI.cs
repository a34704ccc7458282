/*
 * Tax panel for a treasury with four toggles for none, minimum, middle and maximum tax. Show turns
 * on the toggle for TaxManager's current tax, tints it, and finds the parent BuildingInfoGUI used
 * to place info windows, so Show must run before the hover handlers. Each toggle handler sets the
 * tax only when its toggle is on and recolours the toggle either way. Hover handlers build tooltip
 * text from localized strings and TaxManager figures.
 */
using UnityEngine;
using UnityEngine.UI;

public class TreasuryGUI : MonoBehaviour
{
	[SerializeField]
	Toggle m_none;

	[SerializeField]
	Toggle m_min;

	[SerializeField]
	Toggle m_mid;

	[SerializeField]
	Toggle m_max;

	Treasury m_treasury;

	BuildingInfoGUI m_buildingInfoGUI;

	[SerializeField]
	Color m_normalColor;

	public void Show(Treasury treasury)
	{
		m_treasury = treasury;

		switch(TaxManager.instance.currentTax.type)
		{
			case TaxType.NONE :
				m_none.isOn = true;
				SelColor(m_none);
				break;
			case TaxType.MIN :
				m_min.isOn = true;
				SelColor(m_min);
				break;
			case TaxType.MID :
				m_mid.isOn = true;
				SelColor(m_mid);
				break;
			case TaxType.MAX :
				m_max.isOn = true;
				SelColor(m_max);
				break;
		}

		m_buildingInfoGUI = GetComponentInParent<BuildingInfoGUI>();
	}

	void SelColor(Toggle toggle)
	{
		ColorBlock cb = toggle.colors;
		// ColorBlock is a struct, so it is copied, edited and assigned back; the normal colour
		// becomes the selected colour while on, otherwise m_normalColor, keeping the chosen tax
		// highlighted after focus moves.
		cb.normalColor = toggle.isOn ? toggle.colors.selectedColor : m_normalColor;
		toggle.colors = cb;
	}

	public void SetZeroTax()
	{
		// The handler also runs when the toggle turns off; then only its colour is reset.
		if(m_none.isOn)
		{
			TaxManager.instance.SetTax(TaxType.NONE);
		}
		SelColor(m_none);
	}

	public void SetMinTax()
	{
		if(m_min.isOn)
		{
			TaxManager.instance.SetTax(TaxType.MIN);
		}
		SelColor(m_min);
	}

	public void SetMidTax()
	{
		if(m_mid.isOn)
		{
			TaxManager.instance.SetTax(TaxType.MID);
		}
		SelColor(m_mid);
	}

	public void SetMaxTax()
	{
		if(m_max.isOn)
		{
			TaxManager.instance.SetTax(TaxType.MAX);
		}
		SelColor(m_max);
	}

	public void ShowNoneTaxInfo(GameObject button)
	{
		// The no-tax tooltip has only its localized text, without figures.
		InfoWindow.instance.ShowMenuButtonInfo(m_buildingInfoGUI.GetPosForInfo(button), new Vector2(1f, 1f), Localization.GetText("none_tax_info"));
	} 

	public void ShowMinTaxInfo(GameObject button)
	{
		InfoWindow.instance.ShowMenuButtonInfo(m_buildingInfoGUI.GetPosForInfo(button), new Vector2(1f, 1f), GetTaxInfo(TaxType.MIN, Localization.GetText("min_tax_info")));
	} 

	public void ShowMidTaxInfo(GameObject button)
	{
		InfoWindow.instance.ShowMenuButtonInfo(m_buildingInfoGUI.GetPosForInfo(button), new Vector2(1f, 1f), GetTaxInfo(TaxType.MID, Localization.GetText("mid_tax_info")));
	} 

	public void ShowMaxTaxInfo(GameObject button)
	{
		InfoWindow.instance.ShowMenuButtonInfo(m_buildingInfoGUI.GetPosForInfo(button), new Vector2(1f, 1f), GetTaxInfo(TaxType.MAX, Localization.GetText("max_tax_info")));
	} 

	public void HideInfo()
	{
		InfoWindow.instance.HideInfo();
	}

	string GetTaxInfo(TaxType taxType, string mainInfo)
	{						 
		// Adds per-inhabitant gold and mood penalty, then totals scaled by the current worker
		// count; e.g. tax 2 and penalty 1 with 10 workers show 2 and -1, then 20 and -10.
		return mainInfo + "\n" + 
			   Localization.GetText("add_tax_info_inh") + "<sprite name=ic_gold> " + TaxManager.instance.GetTax(taxType) + " <sprite name=mood_bad> " + (-TaxManager.instance.GetMoodPenalty(taxType)) + "\n" +
			   Localization.GetText("add_tax_info_total") + "<sprite name=ic_gold> " + TaxManager.instance.GetTax(taxType) * WorkerManager.instance.workerCount + " <sprite name=mood_bad> " + (-TaxManager.instance.GetMoodPenalty(taxType) * WorkerManager.instance.workerCount);
	}
}
