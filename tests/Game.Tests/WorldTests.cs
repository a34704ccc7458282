using System.Collections.Generic;
using System.Linq;
using Host;
using Pathfinding;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Map generation, resources, grass and trees, day and night with the gates, lights, navigation graphs and cell capture.
public class WorldTests
{
    // A new game on the map type chosen on the new-game panel (dropdown indices as the player picks them).
    static void NewMap(MapType map, ResourcesAmmount resources = ResourcesAmmount.STANDARD, NeutralsAmmount neutrals = NeutralsAmmount.STANDARD)
    {
        GameStart.MainMenu();
        GameStart.NewGameFromMenu("Map type " + (int)map, "Resources " + (int)resources, "Neutrals " + (int)neutrals);
    }

    static List<BaseResource> Resources(ResourceType type)
    {
        return Map.instance.cells.SelectMany(c => c.resources).Where(r => r.type == type).ToList();
    }

    static int Torches()
    {
        return Map.instance.cells.SelectMany(c => c.mapPoints).Distinct().Count(p => p.haveTorch);
    }

    static int Grass()
    {
        TerrainData data = Map.instance.terrain.terrainData;
        int count = 0;
        foreach (int v in data.GetDetailLayer(0, 0, data.detailWidth, data.detailHeight, 0)) count += v;
        return count;
    }

    static bool Linked(MapCell a, MapCell b)
    {
        GraphNode na = AstarPath.active.data.graphs[4].GetNearest(a.massCenter).node;
        return na.ContainsConnection(AstarPath.active.data.graphs[4].GetNearest(b.massCenter).node);
    }

    [Fact]
    public void ResourcesSpreadInRingsAroundTheStartByTheChosenAmounts()
    {
        NewMap(MapType.FLATLAND, ResourcesAmmount.ABUNDANT, NeutralsAmmount.NONE);
        MapCell center = GameStart.CentreCell();

        // Abundant: one gold deposit in the second ring and three more farther out; a stone next to the start.
        Assert.Equal(4, Resources(ResourceType.GOLD).Count);
        Assert.Contains(Resources(ResourceType.STONE), r => center.edgeNeighbors.Contains(r.cell));
        Assert.DoesNotContain(center.resources, r => r.type == ResourceType.GOLD || r.type == ResourceType.STONE);
        Assert.NotEmpty(Resources(ResourceType.FOREST));
        Assert.Empty(Resources(ResourceType.NEUTRALS_EASY));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void GrassFollowsTheGrassQualityAndTreesStandInTheirForestsCells()
    {
        NewMap(MapType.FLATLAND);
        int low = Grass();
        Assert.True(low > 0);
        Assert.True(TreesGenerator.instance.treesGenerated > 0);
        foreach (Forest forest in Resources(ResourceType.FOREST).Cast<Forest>())
        {
            Assert.All(forest.m_trees, t => Assert.Same(forest.cell, Map.instance.GetCell(t.spawnPosition, false)));
        }

        GameHost.Execute("key press Escape");
        GameHost.Execute("click Pause/Settings");
        GameHost.Execute("click Settings/Graphics");
        GameHost.Execute("set Graphics settings/Grass quality 0");
        Assert.Equal(0, Grass());
        GameHost.Execute("set Graphics settings/Grass quality 2");
        Assert.True(Grass() > low);
        Assert.Empty(Engine.LoggedErrors);
    }

    // A click on open ground away from the town drops the selection.
    static void Deselect()
    {
        GameStart.ClickWorld(Map.instance.startCell.edgeNeighbors.Cast<MapCell>().First(c => !c.captured).massCenter);
    }

    static bool Walkable(Vector3 p) { return AstarPath.active.data.graphs[0].GetNearest(p).node.Walkable; }

    // A gate placed on a walled edge of the town: the day timer brings the night, which closes it, and a click opens
    // it; dawn opens the gates; a locked gate stays open through the next night.
    [Fact]
    public void TheDayTimerBringsNightThatClosesTheGatesAndDawnOpensThem()
    {
        GameStart.StartTown();
        int price;
        var walls = GameStart.Wall("Wood wall", out price);
        var points = Map.instance.startCell.cellPoints;
        int edge = walls[0].edgeId;
        GatePoint gatePoint = GatePointsManger.instance.gatePoints.Single(g => g.IsOnEdge(points[edge], points[(edge + 1) % points.Count]));
        float wood = ResourceManager.instance.wood;
        GameStart.Pick("Military", "Gate");
        GameStart.MouseWorld(gatePoint.position);
        GameHost.Execute("frames 1");
        // The pick under the mouse passes through the ghost to the wall, which the placing click selects and the gate then cuts away.
        Assert.NotEqual(Map.instance.newTowerOrGate.selectableObject, GameStart.Get(SelectionManager.instance, "m_highlightedObject"));
        GameHost.Execute("button press 0");
        GameHost.Execute("frames 2");
        Tower gate = (Tower)Map.instance.GetBuildingsByType(BuildingType.GATE_WOOD).Single();
        Assert.Equal(wood - BuildingManager.instance.GetPrice(BuildingType.GATE_WOOD).wood, ResourceManager.instance.wood);
        Assert.True(gate.doorOpend);
        // No stale panel: one that shows after the placing click belongs to an object still selected (a wall the
        // gate only shortened); one click opens the gate's own panel.
        Assert.True(GameStart.Screen("Building info/Name") == null || SelectionManager.instance.selectionObjectCount > 0);
        GameStart.Select(gate);
        Assert.NotNull(GameStart.Screen("Building info/Buttons/Lock gate/Label"));
        // The enemies' start cell is chosen from the paths each cell finds to the new captured area.
        GameHost.Execute("frames 75");
        Assert.Matches("Time: 5:5[0-9]$", GameStart.Screen("Day night/Time"));
        Assert.NotNull(GameStart.Screen("Buildings/Categories/General/Label"));

        // The debug jump to the last moment of the day; the timer itself turns the phase.
        Game.instance.DBGSetPhaseTimePrc(0.9999f);
        GameHost.Execute("frames 25");
        Assert.False(SunAndMoon.instance.isDay);
        Assert.Equal(DayNightGUI.AnimState.NIGHT, MainGUI.instance.dayNightGUI.animState);
        Assert.Null(GameStart.Screen("Buildings/Categories/General/Label"));
        Assert.True(Map.instance.gatesOpened);
        GameHost.Execute("frames 50");
        Assert.False(Map.instance.gatesOpened);
        Assert.False(gate.doorOpend);
        Assert.False(Walkable(gate.position));
        GameHost.Click("Buttons/Open gate");
        Assert.True(gate.doorOpend);
        // Units pass the open gate between its posts.
        GameHost.Execute("frames 3");
        Assert.True(Walkable(gate.position));

        // Once the gates are shut the wave comes, and the night's countdown runs; at its end the enemies fall.
        GameHost.Execute("frames 25");
        Assert.NotEmpty(Game.instance.GetAllEnemies());
        Assert.Matches("Time: 0:[0-5][0-9]$", GameStart.Screen("Day night/Time"));
        Game.instance.DBGSetPhaseTimePrc(0.9999f);
        GameHost.Execute("frames 2");
        Assert.Empty(Game.instance.GetAllEnemies().Where(e => !e.dead));
        for (int i = 0; i < 15 && !SunAndMoon.instance.isDay; i++) GameHost.Execute("frames 25");
        Assert.True(SunAndMoon.instance.isDay);
        Assert.True(Map.instance.gatesOpened);
        Assert.Equal(DayNightGUI.AnimState.DAY, MainGUI.instance.dayNightGUI.animState);
        Assert.NotNull(GameStart.Screen("Buildings/Categories/General/Label"));
        // The counter turns when the sun has risen (the stats redraw a second later).
        GameHost.Execute("frames 75");
        Assert.EndsWith("Day 2/10", GameStart.Screen("Stats/Day"));

        Deselect();
        GameStart.Select(gate);
        GameHost.Click("Buttons/Lock gate");
        Game.instance.NextPhase(false);
        GameHost.Execute("frames 60");
        Assert.True(gate.doorOpend);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void TorchesStandOnTheCapturedBorderAndLanternsBurnOnlyAtNight()
    {
        NewMap(MapType.FLATLAND);
        BaseBuilding castle = GameStart.PlaceCastle();
        Assert.Equal(Map.instance.startCell.mapPoints.Count, Torches());
        Assert.All(Map.instance.startCell.mapPoints, p => Assert.True(p.haveTorch));

        GameObject flame = castle.transform.Find("Lantern/light").gameObject;
        Assert.False(flame.activeSelf);
        Game.instance.DBGNextPhase();
        GameHost.Execute("frames 25");
        Assert.True(flame.activeSelf);
        Game.instance.DBGNextPhase();
        GameHost.Execute("frames 25");
        Assert.False(flame.activeSelf);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void CellGraphLinksLevelNeighboursAndSlopesAndAPlacedBuildingBlocksItsNodes()
    {
        NewMap(MapType.BIG_HILLS);
        IEnumerable<(MapCell a, MapCell b)> pairs = Map.instance.cells.SelectMany(a => a.edgeNeighbors.Cast<MapCell>().Select(b => (a, b)));
        Assert.All(Map.instance.cells, c => Assert.Equal(c.massCenter.x, ((Vector3)AstarPath.active.data.graphs[4].GetNearest(c.massCenter).node.position).x, 0.05f));
        Assert.All(pairs.Where(p => p.a.height == p.b.height), p => Assert.True(Linked(p.a, p.b)));
        // Between heights only a slope links two cells.
        Assert.Contains(pairs, p => p.a.height != p.b.height && Linked(p.a, p.b));
        Assert.Contains(pairs, p => p.a.height != p.b.height && !Linked(p.a, p.b));

        BaseBuilding castle = GameStart.PlaceCastle();
        GameHost.Execute("frames 3");
        GraphNode under = AstarPath.active.data.graphs[0].GetNearest(castle.position).node;
        Assert.False(under.Walkable);
        Assert.Equal((uint)Consts.NavTags.BUILDING_MESH, under.Tag);
        // Its whole 6 m footprint is blocked: a node near a corner is, one beyond a side is not.
        Assert.False(AstarPath.active.data.graphs[0].GetNearest(castle.transform.TransformPoint(new Vector3(2.7f, 0f, 2.7f))).node.Walkable);
        Assert.True(AstarPath.active.data.graphs[0].GetNearest(castle.transform.TransformPoint(new Vector3(3.5f, 0f, 0f))).node.Walkable);
        Assert.True(GraphUpdater.allUpdatesCompleted);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void CapturingANeighbourCellCostsWoodAndGrowsTheCapturedArea()
    {
        NewMap(MapType.FLATLAND);
        // Capture needs a built castle.
        GameStart.BuiltCastle();
        MapCell start = Map.instance.startCell;
        MapCell next = start.edgeNeighbors.Cast<MapCell>().First(c => !c.blocked && c.canBeExplored);
        Assert.False(Map.instance.IsPointInCapturedArea(next.massCenter));

        GameStart.ClickWorld(next.massCenter, 0, 2);
        Assert.EndsWith("40", GameStart.Screen("Cell info/Capture/Label"));
        float wood = ResourceManager.instance.wood;
        int torches = Torches();
        GameHost.Execute("click Cell info/Capture");

        Assert.Equal(wood - 40, ResourceManager.instance.wood);
        Assert.True(next.captured);
        Assert.Equal(2, Map.instance.capturedArea.cellsCount);
        Assert.True(Map.instance.IsPointInCapturedArea(next.massCenter));
        Assert.All(next.edgeNeighbors.Cast<MapCell>(), c => Assert.True(c.canBeExplored || c.captured));
        // Every corner of the new cell is on the border (each shared corner also touches a third cell).
        Assert.All(next.mapPoints, p => Assert.True(p.haveTorch));
        Assert.Equal(torches + next.mapPoints.Count - 2, Torches());

        // The next cell costs 40 more.
        GameStart.ClickWorld(next.edgeNeighbors.Cast<MapCell>().First(c => !c.blocked && !c.captured).massCenter, 0, 2);
        Assert.EndsWith("80", GameStart.Screen("Cell info/Capture/Label"));
        Assert.Empty(Engine.LoggedErrors);
    }

    // Flatland keeps one level; each hill type raises cells to its own heights, the castle types the centre most.
    [Fact]
    public void EachHillMapTypeGivesItsOwnHeightsAndTheCastleTypesRaiseTheCentre()
    {
        List<string> maps = new List<string>();
        foreach (MapType type in new[] { MapType.FLATLAND, MapType.CASTLE_ON_A_SMALL_HILL, MapType.CASTLE_ON_A_BIG_HILL, MapType.SMALL_HILLS, MapType.BIG_HILLS, MapType.FRACTAL })
        {
            NewMap(type);
            Assert.Equal(type == MapType.FLATLAND, Map.instance.cells.Where(c => !c.blocked).Select(c => c.height).Distinct().Count() == 1);
            Assert.All(Map.instance.cells, c => Assert.False(float.IsNaN(c.massCenter.x), c.name));
            maps.Add(string.Join(",", Map.instance.cells.Select(c => c.height)));
            // The castle types raise the centre above the map's low ground (the hill's height is drawn).
            if (type == MapType.CASTLE_ON_A_SMALL_HILL || type == MapType.CASTLE_ON_A_BIG_HILL)
                Assert.True(GameStart.CentreCell().height > (float)GameStart.Get(GameStart.Get(Map.instance, "m_hillsCreator"), "m_currentBaseGround"));
            // Slopes lead between the heights.
            if (type == MapType.BIG_HILLS) Assert.NotEmpty(Resources(ResourceType.TERRAIN_SLOPE));
        }
        Assert.Equal(6, maps.Distinct().Count());
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void APlacedBuildingRemovesTheGrassUnderIt()
    {
        NewMap(MapType.FLATLAND);
        GameHost.Execute("key press Escape");
        GameHost.Execute("click Pause/Settings");
        GameHost.Execute("click Settings/Graphics");
        GameHost.Execute("set Graphics settings/Grass quality 2");
        GameHost.Execute("click Settings/Back");
        GameHost.Execute("key press Escape");
        Vector3 c = Map.instance.GetCell(new Vector3(120f, 0f, 120f), false).massCenter;
        Assert.True(GrassAround(c) > 0);
        int all = Grass();

        // Only the grass under the castle goes.
        Vector3 castle = GameStart.PlaceCastle().position;
        GameHost.Execute("frames 5");
        Assert.Equal(0, GrassAround(castle));
        Assert.InRange(Grass(), all / 2, all - 1);
        Assert.Empty(Engine.LoggedErrors);
    }

    // Grass cells within 2 m (x and z) of a point.
    static int GrassAround(Vector3 p)
    {
        TerrainData data = Map.instance.terrain.terrainData;
        float cell = data.size.x / data.detailWidth;
        int count = 0;
        int[,] layer = data.GetDetailLayer(0, 0, data.detailWidth, data.detailHeight, 0);
        for (int z = 0; z < data.detailHeight; z++)
        {
            for (int x = 0; x < data.detailWidth; x++)
            {
                if (System.Math.Abs((x + 0.5f) * cell - p.x) < 2f && System.Math.Abs((z + 0.5f) * cell - p.z) < 2f) count += layer[z, x];
            }
        }
        return count;
    }

    [Fact]
    public void TheBorderForestCanesFishBoatAndChristmasTreeLiveAroundTheMap()
    {
        NewMap(MapType.FLATLAND);
        // The border forest rings the map just outside its edge (radius 120 to 130 about its centre); canes grow on it.
        Transform forest = GameObject.Find("Border forest").transform;
        Assert.Equal((int)forest.GetComponent<BorderForestSpawner>().m_maxTreeCount, forest.childCount);
        Assert.All(forest.Cast<Transform>(), t => Assert.InRange(Vector3.Distance(t.position, forest.position), 120f, 130f));
        Assert.NotEqual(0, GameObject.Find("Canes").transform.childCount);
        Assert.Equal(System.DateTime.Now.Month == 12, GameObject.Find("Christmas tree") != null);
        Transform boat = GameObject.Find("Boat").transform;
        List<Transform> fish = Resources(ResourceType.FISH).SelectMany(l => l.GetComponentsInChildren<Fish>()).Select(f => f.transform).ToList();
        Assert.NotEmpty(fish);
        Vector3 fishAt = fish[0].position;
        float boatX = boat.position.x;

        // The boat sails east along its path; the fish swim.
        GameHost.Execute("frames 100");
        Assert.True(boat.position.x > boatX + 1f);
        Assert.NotEqual(fishAt, fish[0].position);
        Assert.Empty(Engine.LoggedErrors);
    }
}
