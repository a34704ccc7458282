/*
 * A 3D button that buys one siege type from a workshop. It keeps its interactable state in line
 * with resource changes while enabled and shows an info window on hover.
 */
using UnityEngine;

public class CreateSiegeButtonGUI : MonoBehaviour {
	[SerializeField] private string m_descriptionID = "";
	[SerializeField] private SiegeType m_siegeType;
	private SiegeWorkshop m_siegeWorkshop;
	private PriceData m_price;
	private BuildingInfoGUI m_buildingInfoGUI;

	private void OnEnable() {
		ResourceManager.instance.onResourceCountChanged += OnResourceCountChanged;
	}

	private void OnDisable() {
		ResourceManager.instance.onResourceCountChanged -= OnResourceCountChanged;
    }

	private void OnResourceCountChanged() {
		GetComponent<Button3D>().interactable = canBuySiege;
	}

	/// <summary>
	/// Reads m_siegeWorkshop and m_price, so Init must run before this is used, including from the
	/// resource-change handler.
	/// </summary>
	public bool canBuySiege => m_siegeWorkshop.canBuildSiege && ResourceManager.instance.IsEnoughResources(m_price);

	public void Init(SiegeWorkshop siegeWorkshop) {
		m_siegeWorkshop = siegeWorkshop;
		m_price = siegeWorkshop.GetPrice(m_siegeType);
		GetComponent<Button3D>().interactable = canBuySiege;
		m_buildingInfoGUI = GetComponentInParent<BuildingInfoGUI>();
	}

	public void BuySiege() {
		// Acts only on the frame the left button is released and the price is affordable. After
		// buying, the parent panel redraws its build places.
		if (Input.GetMouseButtonUp(0) && canBuySiege) {
			ResourceManager.instance.Buy(m_price);
			m_siegeWorkshop.AddSiegeToBuildPlace(m_siegeType);
			GetComponentInParent<CreateSiegeGUI>().UpdatePlaces();
		}
	}

	public void MouseOver() {
		ButtonsHelpData buttonsHelp = new ButtonsHelpData();
		buttonsHelp.AddKey(KeyCode.Mouse0, Localization.GetText("unit_icon_lmb_help"));

		// The info window shows left-click help, the localized name and description, the price and
		// stats, at a spot chosen by the parent BuildingInfoGUI.
		string name = Localization.GetText(TowerSiegeManager.instance.GetLocalizationId(m_siegeType).Trim());
		PriceData price = m_siegeWorkshop.GetPrice(m_siegeType);
		StatsInfoData statsInfoData = TowerSiegeManager.instance.GetStats(m_siegeType);
		InfoWindow.instance.ShowUnitInfo(m_buildingInfoGUI.GetPosForInfo(gameObject), new Vector2(1, 1), Localization.GetText(m_descriptionID.Trim()), name, price, buttonsHelp, statsInfoData);
	}

	public void MouseOut() {
		InfoWindow.instance.HideInfo();
	}
}
