/*
 * Maps each BuildingMaterial value to one of four materials assigned in the inspector. Callers use
 * it to swap a building's look for the ghost placement states or for a level-up. Any other value
 * gives null.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseBuildingMaterials : MonoBehaviour
{
	public Material GetMaterial(BuildingMaterial mat)
	{
		switch (mat)
		{
			case BuildingMaterial.GHOST:					return m_ghostMaterial;
			case BuildingMaterial.GHOST_CANT_PLACE:			return m_ghostMaterialCantPlace;
			case BuildingMaterial.GHOST_IN_BUILDING_RADIUS:	return m_ghostMaterialInBuildingRadius;
			case BuildingMaterial.LVL_UP:					return m_lvlUpMaterial;
			default: 										return null;
		}
	}

	[SerializeField] private Material m_ghostMaterial;
	[SerializeField] private Material m_ghostMaterialCantPlace;
	[SerializeField] private Material m_ghostMaterialInBuildingRadius;
	[SerializeField] private Material m_lvlUpMaterial;
}
