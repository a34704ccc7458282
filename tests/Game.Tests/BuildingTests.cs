using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The build menu and placement, builders, levels, repair and ruins, walls, towers and gates.
public class BuildingTests
{
    // A click on the building's top, in front of what stands around it.
    static void Select(BaseBuilding building)
    {
        GameStart.ClickWorld(building.position + Vector3.up * building.height * 0.9f, 0, 2);
    }

    // A click on open ground away from the town drops the selection.
    static void Deselect()
    {
        GameStart.ClickWorld(Map.instance.startCell.edgeNeighbors.Cast<MapCell>().First(c => !c.captured).massCenter);
    }

    // A new game whose castle stands on the centre cell; with instaBuild it is finished at once.
    static BaseBuilding StartWithCastle(bool instaBuild)
    {
        GameStart.NewGame();
        Game.instance.isInstaBuild = instaBuild;
        return GameStart.PlaceCastle();
    }

    // The free spot of a cell nearest its centre where a building of this type fits, clear of the others.
    static Vector3 FreeSpot(MapCell cell, BuildingType type)
    {
        BaseBuilding prefab = BuildingManager.instance.GetBuildingPrefab(type).GetComponent<BaseBuilding>();
        float hx = prefab.m_combatSizeX / 2f + 0.5f, hz = prefab.m_combatSizeZ / 2f + 0.5f;
        Vector3 best = Vector3.zero;
        float bestDistance = float.MaxValue;
        foreach (MapPoint a in cell.mapPoints)
        {
            foreach (MapPoint b in cell.mapPoints)
            {
                for (float f = 0.05f; f < 1f; f += 0.05f)
                {
                    Vector3 p = Vector3.Lerp(cell.massCenter, Vector3.Lerp(a.transform.position, b.transform.position, 0.5f), f);
                    bool fits = true;
                    for (int k = 0; k < 4; k++)
                    {
                        fits &= cell.IsPointInCell(p + new Vector3(k < 2 ? -hx : hx, 0f, k % 2 == 0 ? -hz : hz), MapCell.CellAreaType.INSIDE_ROUNDED);
                    }
                    foreach (BaseBuilding o in cell.buildings)
                    {
                        fits &= Mathf.Abs(p.x - o.position.x) > hx + o.m_combatSizeX / 2f + 0.5f || Mathf.Abs(p.z - o.position.z) > hz + o.m_combatSizeZ / 2f + 0.5f;
                    }
                    float d = Vector3.Distance(p, cell.massCenter);
                    if (fits && d < bestDistance)
                    {
                        best = p;
                        bestDistance = d;
                    }
                }
            }
        }
        return best;
    }

    // Picks the building on the open build menu and places it on a free spot of a captured cell, nearest the start.
    static BaseBuilding Build(string button, BuildingType type)
    {
        int before = Map.instance.GetBuildingsByType(type).Count;
        GameHost.Click(button);
        Vector3 start = Map.instance.startCell.massCenter;
        foreach (MapCell cell in Map.instance.capturedArea.cells.Where(c => !c.blocked).OrderBy(c => Vector3.Distance(c.massCenter, start)))
        {
            Vector3 spot = FreeSpot(cell, type);
            if (spot == Vector3.zero) continue;
            GameStart.ClickWorld(spot, 0, 2);
            if (Map.instance.GetBuildingsByType(type).Count > before) return Map.instance.GetBuildingsByType(type).Last();
        }
        return null;
    }

    // Room for more buildings: the start cell's neighbours, explored and captured.
    static void CaptureAround(MapCell cell)
    {
        foreach (MapCell n in cell.edgeNeighbors.Cast<MapCell>().ToList())
        {
            n.Explore();
            n.Capture();
        }
    }

    // Opens the build menu's category unless the button already shows, then clicks the button.
    static void Pick(string category, string button)
    {
        try { GameHost.Find(button); }
        catch (ArgumentException) { GameHost.Click("Categories/" + category); }
        GameHost.Click(button);
    }

    // The start cell's longest edge, long enough for a gate.
    static int LongestEdge(MapCell cell)
    {
        var points = cell.cellPoints;
        return Enumerable.Range(0, points.Count).OrderByDescending(i => Vector3.Distance(points[i].transform.position, points[(i + 1) % points.Count].transform.position)).First();
    }

    // Wall mode from the military menu: hovering the middle of the start cell's longest edge shows the wall ghost and its
    // price; a click builds the edge. Returns the edge's walls and the price read off the label.
    static List<BaseWallSegment> WallEdge(string button, out int price)
    {
        MapCell start = Map.instance.startCell;
        int edge = LongestEdge(start);
        var points = start.cellPoints;
        Pick("Military", button);
        GameStart.MouseWorld(Vector3.Lerp(points[edge].transform.position, points[(edge + 1) % points.Count].transform.position, 0.5f));
        GameHost.Execute("frames 2");
        string label = GameHost.ScreenTexts().Single(t => t.Contains("Wall price/Price"));
        price = int.Parse(System.Text.RegularExpressions.Regex.Match(label, @"<#ffffff>(\d+)</color>").Groups[1].Value);
        GameHost.Execute("button press 0");
        GameHost.Execute("button press 1");
        GameHost.Execute("frames 2");
        return start.m_aliveWalls.Where(w => w.edgeId == edge).ToList();
    }

    [Fact]
    public void TheCastleGoesOnTheCentreCellThenAHouseIsBoughtFromTheBuildMenu()
    {
        GameStart.NewGame();
        Assert.Throws<ArgumentException>(() => GameHost.Find("Categories/General"));
        MapCell centre = GameStart.CentreCell();

        GameStart.PlaceCastle();
        Assert.Same(centre, Map.instance.startCell);
        Assert.True(centre.captured);

        float wood = ResourceManager.instance.wood;
        GameHost.Click("Categories/General");
        BaseBuilding house = Build("House", BuildingType.HOUSE);
        Assert.NotNull(house);
        Assert.True(house.cell.captured);
        Assert.Equal(wood - BuildingManager.instance.GetPrice(BuildingType.HOUSE).wood, ResourceManager.instance.wood);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void AGhostIsRefusedOffItsGroundTurnsWithTheKeyAndARightClickDropsItFree()
    {
        GameStart.NewGame();
        MapCell centre = GameStart.CentreCell();
        MapCell outside = centre.edgeNeighbors.Cast<MapCell>().First(c => !c.blocked);

        GameHost.Click("Buildings/Castle");
        GameStart.ClickWorld(outside.massCenter, 0, 2);
        Assert.Empty(Map.instance.GetBuildingsByType(BuildingType.CASTLE));
        GameHost.Execute("button press 1");
        Assert.Null(Map.instance.notPlacedBuilding);

        BaseBuilding castle = GameStart.PlaceCastle();
        float wood = ResourceManager.instance.wood;
        GameHost.Click("Categories/General");
        GameHost.Click("House");
        GameStart.ClickWorld(castle.position, 0, 2);
        GameStart.ClickWorld(outside.massCenter, 0, 2);
        BaseBuilding ghost = Map.instance.notPlacedBuilding;
        float yaw = ghost.transform.eulerAngles.y;
        GameHost.Execute("key press " + KeyBindings.GetKeyCode(InputAction.ROTATE_BUILDING_R));
        Assert.Equal(45f, Mathf.DeltaAngle(yaw, ghost.transform.eulerAngles.y), 2);
        GameHost.Execute("button press 1");
        GameHost.Execute("frames 1");

        Assert.Null(Map.instance.notPlacedBuilding);
        Assert.Empty(Map.instance.GetBuildingsByType(BuildingType.HOUSE));
        Assert.Equal(wood, ResourceManager.instance.wood);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void WorkersBuildAPlacedHouseStepByStepAndItThenHousesMorePeople()
    {
        StartWithCastle(true);
        Game.instance.isInstaBuild = false;
        int places = ResourceManager.instance.workerPlaces;
        GameHost.Click("Categories/General");
        BaseBuilding house = Build("House", BuildingType.HOUSE);

        bool underway = false;
        for (int i = 0; i < 30 && !house.isBuild; i++)
        {
            GameHost.Execute("frames 50");
            underway |= house.buildingProgress > 0f && house.buildingProgress < 1f;
        }
        Assert.True(underway);
        Assert.True(house.isBuild);
        Assert.Equal(places + 5, ResourceManager.instance.workerPlaces);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void LevelUpAndUpgradeSwapInTheNextLevelForItsPrice()
    {
        StartWithCastle(true);
        GameHost.Click("Categories/General");
        BaseBuilding house = Build("House", BuildingType.HOUSE);
        GameHost.Execute("frames 2");
        float wood = ResourceManager.instance.wood - house.nextLvlPrice.wood;
        int places = ResourceManager.instance.workerPlaces;

        // The view turned to look from the house's side away from the castle, which may stand in front of it.
        Vector3 side = house.position - Castle.instance.position;
        CameraHolder.instance.Load(house.position, Mathf.Atan2(-side.x, -side.z) * 180f / Mathf.PI);
        Select(house);
        GameHost.Click("Buttons/Level up");

        Assert.Equal(BuildingLevelType.HOUSE_2, house.buildingLevel.lvlType);
        Assert.Equal(wood, ResourceManager.instance.wood);
        Assert.Equal(300f, house.maxHealth);
        Assert.Equal(places + 2, ResourceManager.instance.workerPlaces);

        int price;
        var walls = WallEdge("Wood fence", out price);
        wood = ResourceManager.instance.wood - walls.Count * BuildingManager.instance.GetPrice(BuildingType.WOOD_WALL).wood;
        Select(walls[0]);
        GameHost.Click("Buttons/Upgrade");

        Assert.All(walls, w => Assert.Equal(BuildingType.WOOD_WALL, w.type));
        Assert.All(walls, w => Assert.Equal(250f, w.maxHealth));
        Assert.Equal(wood, ResourceManager.instance.wood);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void BuildingsRaiseTheirCellsLevelAndTheCellLevelRaisesTheMood()
    {
        StartWithCastle(true);
        CellLevelModifier cell = Map.instance.startCell.GetComponent<CellLevelModifier>();
        Assert.Equal(1, cell.currentLvl);
        float mood = ResourceManager.instance.mood;

        GameHost.Click("Categories/Decorations");
        BaseBuilding statue = Build("Statue", BuildingType.STATUE);
        GameHost.Execute("frames 2");

        Assert.Same(Map.instance.startCell, statue.cell);
        Assert.Equal(2, cell.currentLvl);
        Assert.Equal(mood + 2f + 1.5f, ResourceManager.instance.mood);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void GuildBuildersRepairADamagedBuilding()
    {
        BaseBuilding castle = StartWithCastle(true);
        CaptureAround(Map.instance.startCell);
        GameHost.Click("Categories/General");
        BaseBuilding guild = Build("Builders guild", BuildingType.BUILDERS_GUILD);
        Game.instance.isInstaBuild = false;
        Select(guild);
        GameHost.Click("Worker 1");
        GameHost.Execute("frames 50");

        castle.TakeDamage(new DamageData(100f));
        for (int i = 0; i < 10 && castle.health < castle.maxHealth; i++) GameHost.Execute("frames 50");

        Assert.Equal(castle.maxHealth, castle.health);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void ABuildingBelowAFifthOfItsHealthBurnsDown()
    {
        StartWithCastle(true);
        GameHost.Click("Categories/General");
        BaseBuilding house = Build("House", BuildingType.HOUSE);
        GameHost.Execute("frames 2");
        int places = ResourceManager.instance.workerPlaces;

        house.TakeDamage(new DamageData(house.maxHealth * 0.85f));
        float hit = house.health;
        GameHost.Execute("frames 60");
        Assert.True(house.health < hit);
        for (int i = 0; i < 10 && Map.instance.GetBuildingsByType(BuildingType.HOUSE).Count > 0; i++) GameHost.Execute("frames 50");

        Assert.Empty(Map.instance.GetBuildingsByType(BuildingType.HOUSE));
        Assert.Equal(places - 5, ResourceManager.instance.workerPlaces);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void DisassemblingALevelTwoWarehouseRefundsHalfItsPriceAndTakesBackItsRoom()
    {
        StartWithCastle(true);
        CaptureAround(Map.instance.startCell);
        float limit = ResourceManager.instance.woodLimit;
        GameHost.Click("Categories/General");
        BaseBuilding warehouse = Build("Warehouse", BuildingType.STORAGE);
        GameHost.Execute("frames 2");
        Assert.Equal(limit + 400f, ResourceManager.instance.woodLimit);
        Select(warehouse);
        GameHost.Click("Buttons/Level up");
        Assert.Equal(limit + 600f, ResourceManager.instance.woodLimit);
        float wood = ResourceManager.instance.wood + warehouse.buildingLevel.GetComponent<PriceHolder>().price.wood / 2f;

        GameHost.Click("Buttons/Disassemble");
        for (int i = 0; i < 10 && warehouse != null; i++) GameHost.Execute("frames 50");

        Assert.True(warehouse == null);
        Assert.Empty(Map.instance.GetBuildingsByType(BuildingType.STORAGE));
        Assert.Equal(wood, ResourceManager.instance.wood);
        Assert.Equal(limit, ResourceManager.instance.woodLimit);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void AWallIsBuiltOnACapturedEdgeForItsShownPriceThenDefendsBothSidesAndFlips()
    {
        StartWithCastle(true);
        float wood = ResourceManager.instance.wood;
        int price;
        var walls = WallEdge("Wood wall", out price);

        Assert.NotEmpty(walls);
        Assert.Equal(walls.Count * BuildingManager.instance.GetPrice(BuildingType.WOOD_WALL).wood, price);
        Assert.Equal(wood - price, ResourceManager.instance.wood);
        Assert.All(walls, w => Assert.True(w.isBuild && w.type == BuildingType.WOOD_WALL));
        Assert.All(walls, w => Assert.NotEmpty(w.onWallPositionsList));
        Assert.Equal(walls.Skip(1), walls.Take(walls.Count - 1).Select(w => w.nextWallSegment));

        Select(walls[0]);
        GameHost.Click("Buttons/Two sides");
        Assert.All(walls, w => Assert.True(w.twoSideDeffence));
        Assert.Equal(wood - price * 1.5f, ResourceManager.instance.wood);
        GameHost.Click("Buttons/Change side");
        Assert.All(walls, w => Assert.True(w.sideChanged));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void ADestroyedWallLeavesARuinThatRepairRebuildsForHalfItsPrice()
    {
        StartWithCastle(true);
        int price;
        BaseWallSegment wall = WallEdge("Wood wall", out price)[0];
        Game.instance.isInstaBuild = false;
        wall.TakeDamage(new DamageData(wall.maxHealth));
        for (int i = 0; i < 10 && wall.needHide; i++) GameHost.Execute("frames 25");
        Assert.True(wall.dead);
        Assert.True(wall.cell.HaveDeadWallsOnEdge(wall.edgeId));
        float wood = ResourceManager.instance.wood - wall.price.wood / 2f;

        Select(wall);
        GameHost.Click("Buttons/Repair");
        Assert.Equal(wood, ResourceManager.instance.wood);
        for (int i = 0; i < 20 && !wall.isBuild; i++) GameHost.Execute("frames 50");

        Assert.False(wall.dead);
        Assert.True(wall.isBuild);
        Assert.Equal(wall.maxHealth, wall.health);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void ATowerSnapsToACapturedCornerTurnsToTheNextCellAndTogglesItsGroundDoor()
    {
        StartWithCastle(true);
        MapCell start = Map.instance.startCell;
        CaptureAround(start);
        GameObject corner = start.cellPoints[0];
        float wood = ResourceManager.instance.wood;

        Pick("Military", "Wood tower");
        GameStart.MouseWorld(corner.transform.position + new Vector3(1f, 0f, 1f));
        GameHost.Execute("frames 1");
        GameHost.Execute("button press 0");
        GameHost.Execute("frames 2");
        Tower tower = (Tower)Map.instance.GetBuildingsByType(BuildingType.TOWER_WOOD).Single();
        Assert.Same(corner, tower.mapPoint);
        Assert.Equal(wood - BuildingManager.instance.GetPrice(BuildingType.TOWER_WOOD).wood, ResourceManager.instance.wood);

        Select(tower);
        Vector3 forward = tower.transform.forward;
        bool groundDoor = tower.groundDoor;
        GameHost.Click("Buttons/Rotate tower");
        GameHost.Click("Buttons/Ground door");

        Assert.True(Vector3.Angle(forward, tower.transform.forward) > 10f);
        Assert.NotEqual(groundDoor, tower.groundDoor);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void AGateOnAWalledEdgeClosesAtNightOpensOnClickAndStaysOpenWhenLocked()
    {
        StartWithCastle(true);
        int price;
        var walls = WallEdge("Wood wall", out price);
        MapCell start = Map.instance.startCell;
        var points = start.cellPoints;
        int edge = walls[0].edgeId;
        GatePoint gatePoint = GatePointsManger.instance.gatePoints.Single(g => g.IsOnEdge(points[edge], points[(edge + 1) % points.Count]));
        float wood = ResourceManager.instance.wood;

        Pick("Military", "Gate");
        GameStart.MouseWorld(gatePoint.position);
        GameHost.Execute("frames 1");
        GameHost.Execute("button press 0");
        GameHost.Execute("frames 2");
        Tower gate = (Tower)Map.instance.GetBuildingsByType(BuildingType.GATE_WOOD).Single();
        Assert.Equal(wood - BuildingManager.instance.GetPrice(BuildingType.GATE_WOOD).wood, ResourceManager.instance.wood);
        Assert.True(gate.doorOpend);
        // The ghost under the placing click is not selectable, so that click leaves the gate unselected and one click opens its panel.
        Select(gate);
        Assert.NotNull(GameStart.Screen("Building info/Buttons/Lock gate/Label"));

        Game.instance.NextPhase(false);
        GameHost.Execute("frames 60");
        Assert.False(gate.doorOpend);
        Assert.False(AstarPath.active.data.graphs[0].GetNearest(gate.position).node.Walkable);
        GameHost.Click("Buttons/Open gate");
        Assert.True(gate.doorOpend);
        // Units pass the open gate between its posts.
        GameHost.Execute("frames 3");
        Assert.True(AstarPath.active.data.graphs[0].GetNearest(gate.position).node.Walkable);

        Game.instance.NextPhase(false);
        Deselect();
        Select(gate);
        GameHost.Click("Buttons/Lock gate");
        Game.instance.NextPhase(false);
        GameHost.Execute("frames 60");
        Assert.True(gate.doorOpend);
        Assert.Empty(Engine.LoggedErrors);
    }

    // A wood wall upgraded from its panel turns into a stone wall with the stone wall's tops and corner pillars.
    [Fact]
    public void AWoodWallUpgradesToAStoneWall()
    {
        StartWithCastle(true);
        int price;
        var walls = WallEdge("Wood wall", out price);
        Select(walls[0]);
        GameHost.Click("Buttons/Upgrade");

        Assert.All(walls, w => Assert.Equal(BuildingType.STONE_WALL, w.type));
        Assert.All(walls, w => Assert.Equal(600f, w.maxHealth));
        Assert.Empty(Engine.LoggedErrors);
    }

    // A knight right-clicked onto a built wall climbs it from the inner side and stands on its slot on the top.
    [Fact]
    public void AKnightOrderedOntoABuiltWallClimbsItAndStandsOnItsTop()
    {
        StartWithCastle(true);
        GameHost.Execute("frames 5");
        int price;
        List<BaseWallSegment> walls = WallEdge("Wood wall", out price);
        Assert.True(GameStart.Until(() => walls.All(w => w.isBuild), 300));
        GameHost.Execute("frames 10");
        Agent knight = Game.instance.agents.First(a => a.agentType == AgentType.KNIGHT);
        GameStart.ClickWorld(knight.position + Vector3.up, 0);
        GameStart.ClickWorld(walls[walls.Count / 2].position + Vector3.up * 2f, 1);
        CharacterWallPosition slot = knight.finalTargetWallPosition;
        Assert.Contains(slot.building, walls);

        Assert.True(GameStart.Until(() => Vector3.Distance(knight.position, slot.position) < 0.5f, 1500), "knight at " + knight.position + " slot " + slot.position);
        Assert.True(knight.position.y > walls[0].position.y + 2.5f);
        Assert.Empty(Engine.LoggedErrors);
    }
}
