/*
 * Every test drives the game the way a player would and then checks the state that results. Each
 * one starts with GameStart.NewGame or GameStart.StartTown, then acts through GameStart helpers
 * and GameHost commands: UI clicks by path, "button press N", "key press", and "frames N" to
 * advance time. It then reads Map, ResourceManager and the buildings themselves. Time only moves
 * when a test asks for frames, so polling loops have an iteration cap, and a stalled game fails
 * its assertion instead of hanging. Every test ends by requiring that Engine.LoggedErrors is
 * empty, so any error logged along the way fails it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The build menu and placement, builders, levels, repair and ruins, walls and towers (gates: WorldTests, by night).
public class BuildingTests
{
    [Fact]
    public void TheCastleGoesOnTheCentreCellThenAHouseIsBoughtFromTheBuildMenu()
    {
        GameStart.NewGame();
        // Before the castle stands, looking up the General category must throw ArgumentException,
        // so the build menu cannot be reached yet.
        Assert.Throws<ArgumentException>(() => GameHost.Find("Categories/General"));
        MapCell centre = GameStart.CentreCell();

        GameStart.PlaceCastle();
        Assert.Same(centre, Map.instance.startCell);
        Assert.True(centre.captured);

        float wood = ResourceManager.instance.wood;
        BaseBuilding house = GameStart.Place("General", "House");
        Assert.NotNull(house);
        Assert.True(house.cell.captured);
        // The expected cost comes from BuildingManager's price table, so the check holds whatever
        // prices are loaded; only wood is compared.
        Assert.Equal(wood - BuildingManager.instance.GetPrice(BuildingType.HOUSE).wood, ResourceManager.instance.wood);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void AGhostIsRefusedOffItsGroundTurnsWithTheKeyAndARightClickDropsItFree()
    {
        GameStart.NewGame();
        MapCell centre = GameStart.CentreCell();
        // This is an open edge neighbour of the centre cell: ground where the castle may not go
        // and, once the castle stands, ground that is not yet captured.
        MapCell outside = centre.edgeNeighbors.Cast<MapCell>().First(c => !c.blocked);

        GameHost.Click("Buildings/Castle");
        // A left click on the wrong cell must leave the castle unplaced; the right click that
        // follows (button 1) then discards the ghost.
        GameStart.ClickWorld(outside.massCenter, 0, 2);
        Assert.Empty(Map.instance.GetBuildingsByType(BuildingType.CASTLE));
        GameHost.Execute("button press 1");
        Assert.Null(Map.instance.notPlacedBuilding);

        BaseBuilding castle = GameStart.PlaceCastle();
        float wood = ResourceManager.instance.wood;
        GameHost.Click("Categories/General");
        GameHost.Click("House");
        // Both clicks are refused, one on the castle's own spot and one on uncaptured ground, so
        // the house ghost stays in notPlacedBuilding to be rotated below.
        GameStart.ClickWorld(castle.position, 0, 2);
        GameStart.ClickWorld(outside.massCenter, 0, 2);
        BaseBuilding ghost = Map.instance.notPlacedBuilding;
        float yaw = ghost.transform.eulerAngles.y;
        GameHost.Execute("key press " + KeyBindings.GetKeyCode(InputAction.ROTATE_BUILDING_R));
        // Adding 360 and taking the remainder keeps the turn positive across the wrap: a yaw of
        // 350 turning to 35 gives (35 - 350 + 360) % 360 = 45.
        Assert.Equal(45f, (ghost.transform.eulerAngles.y - yaw + 360f) % 360f, 2);
        GameHost.Execute("button press 1");
        // One frame lets the discarded ghost go away; the house count and the unchanged wood then
        // show that nothing was built or charged.
        GameHost.Execute("frames 1");

        Assert.Null(Map.instance.notPlacedBuilding);
        Assert.Empty(Map.instance.GetBuildingsByType(BuildingType.HOUSE));
        Assert.Equal(wood, ResourceManager.instance.wood);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void WorkersBuildAPlacedHouseStepByStepAndItThenHousesMorePeople()
    {
        GameStart.StartTown();
        // Switched off after StartTown, so the house below is placed as a construction site that
        // workers must build.
        Game.instance.isInstaBuild = false;
        int places = ResourceManager.instance.workerPlaces;
        BaseBuilding house = GameStart.Place("General", "House");

        bool underway = false;
        // Polls at most 30 × 50 frames. underway latches true if progress is ever seen strictly
        // between 0 and 1, which tells gradual building apart from a jump straight to done.
        for (int i = 0; i < 30 && !house.isBuild; i++)
        {
            GameHost.Execute("frames 50");
            underway |= house.buildingProgress > 0f && house.buildingProgress < 1f;
        }
        Assert.True(underway);
        Assert.True(house.isBuild);
        // A finished house adds 5 worker places.
        Assert.Equal(places + 5, ResourceManager.instance.workerPlaces);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void LevelUpAndUpgradeSwapInTheNextLevelForItsPrice()
    {
        GameStart.StartTown();
        BaseBuilding house = GameStart.Place("General", "House");
        GameHost.Execute("frames 2");
        // The level-up price is read before the click, because the click changes the house's
        // level.
        float wood = ResourceManager.instance.wood - house.nextLvlPrice.wood;
        int places = ResourceManager.instance.workerPlaces;

        // The view turned to look from the house's side away from the castle, which may stand in front of it.
        Vector3 side = house.position - Castle.instance.position;
        // Traced: a house 10 units along +x from the castle gives Atan2(-10, 0) · 180/π = -90
        // degrees.
        CameraHolder.instance.Load(house.position, Mathf.Atan2(-side.x, -side.z) * 180f / Mathf.PI);
        GameStart.Select(house);
        GameHost.Click("Buttons/Level up");

        Assert.Equal(BuildingLevelType.HOUSE_2, house.buildingLevel.lvlType);
        Assert.Equal(wood, ResourceManager.instance.wood);
        Assert.Equal(300f, house.maxHealth);
        // A level-2 house has 300 maximum health and adds 2 worker places on top of level 1.
        Assert.Equal(places + 2, ResourceManager.instance.workerPlaces);

        int price;
        var walls = GameStart.Wall("Wood fence", out price);
        // Upgrading the fence costs one WOOD_WALL wood price per segment. For example, 4 segments
        // at 20 wood each take 80.
        wood = ResourceManager.instance.wood - walls.Count * BuildingManager.instance.GetPrice(BuildingType.WOOD_WALL).wood;
        GameStart.Select(walls[0]);
        GameHost.Click("Buttons/Upgrade");

        // A single Upgrade click on the first segment changes every segment of the run.
        Assert.All(walls, w => Assert.Equal(BuildingType.WOOD_WALL, w.type));
        Assert.All(walls, w => Assert.Equal(250f, w.maxHealth));
        Assert.Equal(wood, ResourceManager.instance.wood);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void BuildingsRaiseTheirCellsLevelAndTheCellLevelRaisesTheMood()
    {
        GameStart.StartTown();
        CellLevelModifier cell = Map.instance.startCell.GetComponent<CellLevelModifier>();
        // The start cell begins at level 1.
        Assert.Equal(1, cell.currentLvl);
        float mood = ResourceManager.instance.mood;

        BaseBuilding statue = GameStart.Place("Decorations", "Statue");
        GameHost.Execute("frames 2");

        Assert.Same(Map.instance.startCell, statue.cell);
        Assert.Equal(2, cell.currentLvl);
        // The mood rises by two increments totalling 3.5, from the statue and from the cell
        // reaching level 2.
        Assert.Equal(mood + 2f + 1.5f, ResourceManager.instance.mood);

        // A statue destroyed before it is finished takes none of the cell's experience away.
        Game.instance.isInstaBuild = false;
        BaseBuilding unfinished = GameStart.Place("Decorations", "Statue");
        GameHost.Execute("frames 2");
        // This confirms the second statue stands on the same cell, so the level check below is
        // about that cell.
        Assert.Same(Map.instance.startCell, unfinished.cell);
        // Damage equal to the full maximum health destroys the unfinished statue.
        unfinished.TakeDamage(new DamageData(unfinished.maxHealth));
        GameHost.Execute("frames 2");
        Assert.Equal(2, cell.currentLvl);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void GuildBuildersRepairADamagedBuilding()
    {
        BaseBuilding castle = GameStart.StartTown();
        GameStart.Capture();
        BaseBuilding guild = GameStart.Place("General", "Builders guild");
        Game.instance.isInstaBuild = false;
        GameStart.Select(guild);
        // Clicks the guild panel's Worker 1 button; the 50 frames that follow let it take effect
        // before the castle is hurt.
        GameHost.Click("Worker 1");
        GameHost.Execute("frames 50");

        castle.TakeDamage(new DamageData(100f));
        // Polls at most 10 × 50 frames, stopping as soon as the castle is back at full health.
        for (int i = 0; i < 10 && castle.health < castle.maxHealth; i++) GameHost.Execute("frames 50");

        Assert.Equal(castle.maxHealth, castle.health);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void ABuildingBelowAFifthOfItsHealthBurnsDown()
    {
        GameStart.StartTown();
        BaseBuilding house = GameStart.Place("General", "House");
        GameHost.Execute("frames 2");
        int places = ResourceManager.instance.workerPlaces;

        // This leaves 15% of maximum health, below the one fifth in the test's name; for a house
        // with 100 maximum health, 15 remains.
        house.TakeDamage(new DamageData(house.maxHealth * 0.85f));
        float hit = house.health;
        GameHost.Execute("frames 60");
        // Health keeps falling over 60 frames with no further hits, so the building is burning.
        Assert.True(house.health < hit);
        // Polls until no house is left, at most 10 × 50 frames.
        for (int i = 0; i < 10 && Map.instance.GetBuildingsByType(BuildingType.HOUSE).Count > 0; i++) GameHost.Execute("frames 50");

        Assert.Empty(Map.instance.GetBuildingsByType(BuildingType.HOUSE));
        // Losing the house takes back its 5 worker places.
        Assert.Equal(places - 5, ResourceManager.instance.workerPlaces);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void DisassemblingALevelTwoWarehouseRefundsHalfItsPriceAndTakesBackItsRoom()
    {
        GameStart.StartTown();
        GameStart.Capture();
        float limit = ResourceManager.instance.woodLimit;
        BaseBuilding warehouse = GameStart.Place("General", "Warehouse");
        GameHost.Execute("frames 2");
        Assert.Equal(limit + 400f, ResourceManager.instance.woodLimit);
        GameStart.Select(warehouse);
        GameHost.Click("Buttons/Level up");
        // The warehouse adds 400 to the wood limit at level 1 and 600 in all at level 2.
        Assert.Equal(limit + 600f, ResourceManager.instance.woodLimit);
        // The refund is half the level-2 price, read from the current level's PriceHolder before
        // disassembly starts.
        float wood = ResourceManager.instance.wood + warehouse.buildingLevel.GetComponent<PriceHolder>().price.wood / 2f;

        GameHost.Click("Buttons/Disassemble");
        // The loop ends once the warehouse compares equal to null, meaning it has been destroyed.
        for (int i = 0; i < 10 && warehouse != null; i++) GameHost.Execute("frames 50");

        // Compared with == rather than Assert.Null, so UnityEngine.Object's equality operator,
        // which counts a destroyed object as null, decides the result.
        Assert.True(warehouse == null);
        Assert.Empty(Map.instance.GetBuildingsByType(BuildingType.STORAGE));
        Assert.Equal(wood, ResourceManager.instance.wood);
        Assert.Equal(limit, ResourceManager.instance.woodLimit);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void AWallIsBuiltOnACapturedEdgeForItsShownPriceThenDefendsBothSidesAndFlips()
    {
        GameStart.StartTown();
        float wood = ResourceManager.instance.wood;
        int price;
        var walls = GameStart.Wall("Wood wall", out price);

        Assert.NotEmpty(walls);
        // The price that Wall reports is the number of segments times one wall's wood price, for
        // example 5 × 20 = 100.
        Assert.Equal(walls.Count * BuildingManager.instance.GetPrice(BuildingType.WOOD_WALL).wood, price);
        Assert.Equal(wood - price, ResourceManager.instance.wood);
        Assert.All(walls, w => Assert.True(w.isBuild && w.type == BuildingType.WOOD_WALL));
        Assert.All(walls, w => Assert.NotEmpty(w.onWallPositionsList));
        // Each segment's nextWallSegment is the segment after it in the list. Pairing Take(Count -
        // 1) with Skip(1) checks every link, and the last segment is left out.
        Assert.Equal(walls.Skip(1), walls.Take(walls.Count - 1).Select(w => w.nextWallSegment));

        GameStart.Select(walls[0]);
        GameHost.Click("Buttons/Two sides");
        Assert.All(walls, w => Assert.True(w.twoSideDeffence));
        // Two-sided defence costs a further half of the wall price, so 1.5 × price has been spent
        // in total.
        Assert.Equal(wood - price * 1.5f, ResourceManager.instance.wood);
        GameHost.Click("Buttons/Change side");
        Assert.All(walls, w => Assert.True(w.sideChanged));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void ADestroyedWallLeavesARuinThatRepairRebuildsForHalfItsPrice()
    {
        GameStart.StartTown();
        int price;
        BaseWallSegment wall = GameStart.Wall("Wood wall", out price)[0];
        Game.instance.isInstaBuild = false;
        wall.TakeDamage(new DamageData(wall.maxHealth));
        // Polls in steps of 25 frames, at most 10 of them, until the wall stops needing to be
        // hidden; it should then be dead and leave a ruin on its edge.
        for (int i = 0; i < 10 && wall.needHide; i++) GameHost.Execute("frames 25");
        Assert.True(wall.dead);
        Assert.True(wall.cell.HaveDeadWallsOnEdge(wall.edgeId));
        // Repairing a ruin costs half of the wall's wood price, taken when Repair is clicked.
        float wood = ResourceManager.instance.wood - wall.price.wood / 2f;

        GameStart.Select(wall);
        GameHost.Click("Buttons/Repair");
        Assert.Equal(wood, ResourceManager.instance.wood);
        // Insta-build is off, so the rebuild runs over time; this waits at most 20 × 50 frames for
        // it.
        for (int i = 0; i < 20 && !wall.isBuild; i++) GameHost.Execute("frames 50");

        Assert.False(wall.dead);
        Assert.True(wall.isBuild);
        Assert.Equal(wall.maxHealth, wall.health);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void ATowerSnapsToACapturedCornerTurnsToTheNextCellAndTogglesItsGroundDoor()
    {
        GameStart.StartTown();
        MapCell start = Map.instance.startCell;
        GameStart.Capture();
        GameObject corner = start.cellPoints[0];
        float wood = ResourceManager.instance.wood;

        GameStart.Pick("Military", "Wood tower");
        // The pointer is placed 1 unit off the corner in x and z; the tower is still expected to
        // snap onto that corner.
        GameStart.MouseWorld(corner.transform.position + new Vector3(1f, 0f, 1f));
        // One frame lets the ghost follow the pointer before the left click places it.
        GameHost.Execute("frames 1");
        GameHost.Execute("button press 0");
        GameHost.Execute("frames 2");
        Tower tower = (Tower)Map.instance.GetBuildingsByType(BuildingType.TOWER_WOOD).Single();
        Assert.Same(corner, tower.mapPoint);
        Assert.Equal(wood - BuildingManager.instance.GetPrice(BuildingType.TOWER_WOOD).wood, ResourceManager.instance.wood);

        GameStart.Select(tower);
        Vector3 forward = tower.transform.forward;
        bool groundDoor = tower.groundDoor;
        GameHost.Click("Buttons/Rotate tower");
        GameHost.Click("Buttons/Ground door");

        // A change of more than 10 degrees in the tower's forward direction counts as a turn.
        Assert.True(Vector3.Angle(forward, tower.transform.forward) > 10f);
        Assert.NotEqual(groundDoor, tower.groundDoor);
        Assert.Empty(Engine.LoggedErrors);
    }

    // A tower, then walls on both its edges; walls on both edges of another corner, then a tower moved over it: the
    // walls of each corner stop at its tower. With that corner's other two cells captured the tower turns.
    [Fact]
    public void WallsBesideATowerAreCutAroundItAndItTurnsBetweenThem()
    {
        GameStart.StartTown();
        List<GameObject> corners = Map.instance.startCell.cellPoints;
        int price;
        GameStart.Pick("Military", "Wood tower");
        // The first tower goes on corner 4, and walls are then built on edges 3, 4, 0 and 1.
        GameStart.ClickWorld(corners[4].transform.position);
        GameStart.Wall("Wood wall", 3, out price);
        GameStart.Wall("Wood wall", 4, out price);
        GameStart.Wall("Wood wall", 0, out price);
        GameStart.Wall("Wood wall", 1, out price);
        GameStart.Pick("Military", "Wood tower");
        GameStart.MouseWorld(corners[1].transform.position + new Vector3(1f, 0f, 1f));
        GameStart.ClickWorld(corners[1].transform.position);

        List<Tower> towers = Map.instance.GetTowers();
        // GetTowers lists the towers in the order they were placed.
        Assert.Equal(new[] { corners[4], corners[1] }, towers.Select(t => t.mapPoint));
        foreach (Tower tower in towers)
        {
            List<BaseWallSegment> walls = Map.instance.startCell.m_aliveWalls.Where(w => w.HavePointAsOriginalCornerPoint(tower.mapPoint)).ToList();
            Assert.Equal(2, walls.Count);
            // The nearer end of each wall stays more than 1.4 units from its tower's centre, so
            // the walls are cut back around it.
            Assert.All(walls, w => Assert.True(Mathf.Min(Vector3.Distance(w.start, tower.position), Vector3.Distance(w.end, tower.position)) > 1.4f));
        }
        MapPoint point = corners[1].GetComponent<MapPoint>();
        // Called twice, once for each of the corner's other two cells, until every cell touching
        // the corner is captured.
        GameStart.Capture(c => c.mapPoints.Contains(point));
        GameStart.Capture(c => c.mapPoints.Contains(point));
        Assert.All(point.cells, c => Assert.True(c.captured));
        GameStart.Select(towers[1]);
        Vector3 forward = towers[1].transform.forward;
        GameHost.Click("Buttons/Rotate tower");
        Assert.True(Vector3.Angle(forward, towers[1].transform.forward) > 10f);
        Assert.Empty(Engine.LoggedErrors);
    }

    // A wood wall upgraded from its panel turns into a stone wall with the stone wall's tops and corner pillars.
    [Fact]
    public void AWoodWallUpgradesToAStoneWall()
    {
        GameStart.StartTown();
        int price;
        var walls = GameStart.Wall("Wood wall", out price);
        GameStart.Select(walls[0]);
        GameHost.Click("Buttons/Upgrade");

        Assert.All(walls, w => Assert.Equal(BuildingType.STONE_WALL, w.type));
        // A stone wall has 600 maximum health.
        Assert.All(walls, w => Assert.Equal(600f, w.maxHealth));
        Assert.Empty(Engine.LoggedErrors);
    }

    // A knight right-clicked onto a built wall climbs it from the inner side and stands on its slot on the top.
    [Fact]
    public void AKnightOrderedOntoABuiltWallClimbsItAndStandsOnItsTop()
    {
        GameStart.StartTown();
        GameHost.Execute("frames 5");
        int price;
        List<BaseWallSegment> walls = GameStart.Wall("Wood wall", out price);
        // Construction must finish for every segment within the limit passed to Until.
        Assert.True(GameStart.Until(() => walls.All(w => w.isBuild), 300));
        GameHost.Execute("frames 10");
        List<Agent> knights = Game.instance.agents.Where(a => a.agentType == AgentType.KNIGHT).ToList();
        // A left click just above the first knight picks from the knight group.
        GameStart.ClickWorld(knights[0].position + Vector3.up, 0);
        // A right click (button 1) two units above the middle segment orders the selected knight
        // onto that wall.
        GameStart.ClickWorld(walls[walls.Count / 2].position + Vector3.up * 2f, 1);
        // The knight the click picked out of the group takes the order.
        Agent knight = knights.Single(a => a.finalTargetWallPosition != null);
        CharacterWallPosition slot = knight.finalTargetWallPosition;
        Assert.Contains(slot.building, walls);

        // The knight must come within 0.5 units of its slot within the limit; the message reports
        // both positions if it does not.
        Assert.True(GameStart.Until(() => Vector3.Distance(knight.position, slot.position) < 0.5f, 1500), "knight at " + knight.position + " slot " + slot.position);
        // Standing more than 2.5 units above the wall's base means the knight is on top of the
        // wall.
        Assert.True(knight.position.y > walls[0].position.y + 2.5f);
        Assert.Empty(Engine.LoggedErrors);
    }
}
