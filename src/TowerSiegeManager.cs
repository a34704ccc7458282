/*
 * Registry of siege prefabs for the scene, looked up by SiegeType, that gives out new instances,
 * base stats, localization ids and prices. The static instance is assigned only in Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class TowerSiegeManager : MonoBehaviour {

	[SerializeField]
	private List<GameObject> m_towerSieges = new List<GameObject>();

	private static TowerSiegeManager m_instance;

	private void Start() {
		m_instance = this;
	}

	public GameObject GetTowerSiege(SiegeType type) {
		// Find returns the first prefab whose TowerSiege type matches, so when types are
		// duplicated, list order decides which one is used.
		return Instantiate (m_towerSieges.Find (x => x.GetComponent<TowerSiege>().type == type));
	}

	public StatsInfoData GetStats(SiegeType siegeType) {
		StatsInfoData data = new StatsInfoData ();

		TowerSiege siege = m_towerSieges.Find (x => x.GetComponent<TowerSiege> ().type == siegeType).GetComponent<TowerSiege>();

		data.armorType = siege.armorType;
		data.health = siege.baseHealth;
		data.damageType = siege.damageData.damageType;
		// Only base values are copied from the prefab's TowerSiege and its damage data.
		data.damage = siege.damageData.baseDamage;

		return data;
	}

	public string GetLocalizationId(SiegeType siegeType) {
		return m_towerSieges.Find (x => x.GetComponent<TowerSiege> ().type == siegeType).GetComponent<BaseAgent> ().localizationId;
	}

	public PriceData GetPrice(SiegeType siegeType) {
		GameObject siege = m_towerSieges.Find (x => x.GetComponent<TowerSiege> ().type == siegeType);
		// GetPrice is the only lookup here that handles an unmatched type, and it returns null in
		// that case.
		if (siege != null) {
			return siege.GetComponent<PriceHolder> ().price;
		}
		return null;
	}

	public static TowerSiegeManager instance {
		get {
			return m_instance;
		}
	}
}
