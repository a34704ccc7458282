/*
 * Panel for a siege workshop: it initializes its buy buttons with the workshop and mirrors the
 * workshop's build places into its place widgets.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreateSiegeGUI : MonoBehaviour {
	private List<CreateSiegeButtonGUI> m_buttons = new List<CreateSiegeButtonGUI>();
	private List<SiegePlaceGUI> m_places = new List<SiegePlaceGUI>();

	private SiegeWorkshop m_siegeWorkshop;

	private void OnEnable() {
		m_buttons = new List<CreateSiegeButtonGUI>(GetComponentsInChildren<CreateSiegeButtonGUI>());
		m_places = new List<SiegePlaceGUI>(GetComponentsInChildren<SiegePlaceGUI>());
	}

	private void Update() {
	}

	public void Show(SiegeWorkshop siegeWorkshop) {
		m_siegeWorkshop = siegeWorkshop;
		m_buttons.ForEach(x => {
			x.Init(m_siegeWorkshop);
		});

		UpdatePlaces();
	}

	public void UpdatePlaces() {
		// Places are paired with the workshop's places by index, so there must be at least as many
		// place widgets. Show must have set the workshop first.
		for (int i = 0; i < m_siegeWorkshop.places.Count; i++) {
			m_places[i].Show(m_siegeWorkshop.places[i]);
		}
	}
}
