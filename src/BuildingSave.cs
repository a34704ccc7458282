/*
 * A serializable save record of one building's identity, placement, progress, health and wall
 * positions. loadedBuilding is left out of serialization and holds the instance created from the
 * record.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BuildingSave
{
	public int id;
	public BuildingType type;
	public BuildingLevelType levelType;
	public Vector3Ser position;
	public float rotation;
	public float buildingProgress;
	public int cellId; 
	public float health;
	public bool haveSpecRes;
	public bool sideChanged;
	public bool isTwoSideDeffence;
	public List<CharacterWallPositionSave> m_onWallPositionsList;

	[System.NonSerialized]
	public BaseBuilding loadedBuilding;
}
