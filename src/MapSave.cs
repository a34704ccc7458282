/*
 * A serializable snapshot of a whole map, built in one pass by Init from the cells, the managers
 * and the game settings. Init walks every cell and sorts its buildings, ruins, forest and
 * resources into save lists by kind. It then collects gate points, formations, level modifiers,
 * manager saves, wave and camera state from singletons, all of which must exist when Init runs.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MapSave
{
	public List<int> capturedCellsID;
	public List<float> cellsHeights;
	public List<GatePointSave2> gatePoints;
	public List<BuildingSave> buildings;
	public List<ChurchSave> churches;
	public List<WallSave> walls;
	public List<TowerSave> towers;
	public List<MilitaryBuildingSave> militaryBuildings;
	public List<NeutralsSpawnSave> neutralSpawns;
	public List<MarketBuildingSave> markets;
	public List<SiegeWorkshopSave> siegeWorkshops;
	public List<ForestSave> forests;
	public List<ResourceSave> resources;
	public List<LakeSave> lakes;
	public List<TerrainSlopeSave> terrainSlopes;
	public List<FormationSave> formations;
	public ResourceManagerSave resourceManagerSave;
	public List<LevelModifierSave> levelModifiers;
	public TaxManagerSave taxManagerSave;
	public EnemyManagerSave enemyManagerSave;
	/// <summary>
	/// -1 marks no start cell; Init always overwrites it.
	/// </summary>
	public int startCellID = -1;
	public bool m_useCustomSunMoodAngle;
	public float m_customSunMoonAngle;
	public bool m_showCaptureArea = true;
	public bool m_disableInputAndGUI;
	public float m_currentDayTime;
	public int m_wave = 1;
	public float m_baseWaveDanger = 1f;
	public float m_waveDanger = 1f;
	public float m_attackAngle;
	public float m_attackRadius;
	public float m_cameraRotation;
	public Vector3Ser m_cameraPosition;
	public void Init(List<MapCell> capturedCells, List<MapCell> cells)
	{
		// Falls back to the first captured cell when the map has no start cell, so capturedCells
		// must not be empty then.
		startCellID = Map.instance.startCell ? Map.instance.startCell.id : capturedCells[0].id;
		capturedCellsID = new List<int>();
		cellsHeights = new List<float>();
		buildings = new List<BuildingSave>();
		churches = new List<ChurchSave>();
		militaryBuildings = new List<MilitaryBuildingSave>();
		walls = new List<WallSave>();
		gatePoints = new List<GatePointSave2>();
		towers = new List<TowerSave>();
		forests = new List<ForestSave>();
		resources = new List<ResourceSave>();
		lakes = new List<LakeSave>();
		formations = new List<FormationSave>();
		neutralSpawns = new List<NeutralsSpawnSave>();
		markets = new List<MarketBuildingSave>();
		siegeWorkshops = new List<SiegeWorkshopSave>();
		terrainSlopes = new List<TerrainSlopeSave>();
		levelModifiers = new List<LevelModifierSave>();

		foreach (var cell in capturedCells)
		{
			capturedCellsID.Add(cell.id);
		}

		// cellsHeights follows the order of cells, so heights are matched to cells by index, not
		// by id.
		for(int i = 0; i < cells.Count; i++)
		{
			MapCell mapCell = cells[i];
			cellsHeights.Add(mapCell.height);

			foreach (var bld in mapCell.buildings)
			{
				// The order of the checks matters: a building that matches several kinds is saved
				// only under the first, so a wall that is also a MilitaryBuilding goes to walls.
				if (bld.isWall)
				{
					var save = new WallSave();
					bld.ApplySaveData(save);
					walls.Add(save);

				}
				else if (bld.isGate || bld.isTower || bld.isStairs)
				{
					var save = new TowerSave();
					bld.ApplySaveData(save);
					towers.Add(save);

				}
				else if (bld is MilitaryBuilding)
				{
					var save = new MilitaryBuildingSave();
					bld.ApplySaveData(save);
					militaryBuildings.Add(save);

				}
				else if (bld is NeutralsSpawn)
				{
					var save = new NeutralsSpawnSave();
					bld.ApplySaveData(save);
					neutralSpawns.Add(save);

				}
				else if (bld.type == BuildingType.MARKET)
				{
					var save = new MarketBuildingSave();
					bld.ApplySaveData(save);
					markets.Add(save);
				}
				else if (bld.type == BuildingType.CHURCH)
				{
					var save = new ChurchSave();
					bld.ApplySaveData(save);
					churches.Add(save);
				}
				else if (bld.type == BuildingType.SIEGE_WORKSHOP)
				{
					var save = new SiegeWorkshopSave();
					bld.ApplySaveData(save);
					siegeWorkshops.Add(save);
				}
				else
				{
					var save = new BuildingSave();
					bld.ApplySaveData(save);
					buildings.Add(save);
				}
			}
			// Destroyed buildings go to towers and destroyed walls to walls, beside the live ones
			// of those kinds.
			foreach (var bld in mapCell.deadBuildings)
			{
				var save = new TowerSave();
				bld.ApplySaveData(save);
				towers.Add(save);
			}
			foreach (var bld in mapCell.deadWalls)
			{
				var save = new WallSave();
				bld.ApplySaveData(save);
				walls.Add(save);
			}

			if (mapCell.forest != null)
			{
				var save = mapCell.forest.GetSave();
				forests.Add(save);
			}
			foreach (var item in mapCell.resources)
			{
				// Resources with save set to false are left out entirely.
				if (item.save)
				{
					// FISH resources become LakeSave and TERRAIN_SLOPE becomes TerrainSlopeSave;
					// both are passed where a ResourceSave is expected, so both derive from it.
					if(item.type == ResourceType.FISH)
					{
						var save = new LakeSave();
						item.ApplySaveData(save);
						lakes.Add(save);
					}
					else if(item.type == ResourceType.TERRAIN_SLOPE)
					{
						var save = new TerrainSlopeSave();
						item.ApplySaveData(save);
						terrainSlopes.Add(save);
					}
					else
					{
						var save = new ResourceSave();
						item.ApplySaveData(save);
						resources.Add(save);
					}
				}
			}
		}

		foreach (var gate in GatePointsManger.instance.gatePoints)
		{
			var save = new GatePointSave2();
			save.id = gate.id;
			// Gate endpoints are stored as the VoronoiPoint ids of their two map points.
			save.pointAID = gate.mapPointA.GetComponent<VoronoiPoint>().id;
			save.pointBID = gate.mapPointB.GetComponent<VoronoiPoint>().id;
			save.hiden = gate.hiden;
			gatePoints.Add(save);
		}

		foreach (var form in FormationManager.instance.formations)
		{
			// Formations whose agents are not initialised are not saved.
			if(form.agentsInited)
			{
				var save = new FormationSave();
				form.ApplySaveData(save);
				formations.Add(save);
			}
		}

		foreach (var mod in LevelModifier.allModifiers)
		{
			var save = new LevelModifierSave();
			// A modifier is kept only when its Save returns true.
			if (mod.Save(save))
				levelModifiers.Add(save);
		}

		// The manager saves are stored as returned by their save properties.
		resourceManagerSave = ResourceManager.instance.save;
		taxManagerSave = TaxManager.instance.save;
		enemyManagerSave = EnemyManager.instance.save;

		m_useCustomSunMoodAngle = Game.instance.useCustomSunMoonAngle;
		m_customSunMoonAngle = Game.instance.customSunMoonAngle;
		m_disableInputAndGUI= Game.instance.disableInputAndGUI;
		m_currentDayTime = Game.instance.currentDayTime;
		m_wave = EnemyManager.instance.wave;
		m_baseWaveDanger = EnemyManager.instance.baseWaveDanger;
		m_waveDanger = EnemyManager.instance.waveDanger;
		m_attackAngle = EnemyManager.instance.nextAttackAngle;
		m_attackRadius = EnemyManager.instance.radius;

		// The camera stores targetRotation and the holder's world position.
		m_cameraRotation = CameraHolder.instance.targetRotation;
		m_cameraPosition.V = CameraHolder.instance.transform.position;

	}
}
