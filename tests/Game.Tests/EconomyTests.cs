using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Economy and population, played through the scene: a new game, the castle placed and built, cells captured and
// buildings placed from the build menu, workers assigned from the building panel.
public class EconomyTests
{
    // A new game at 4x speed with the castle placed on the centre cell and built.
    static Castle StartTown()
    {
        GameStart.NewGame();
        Time.timeScale = 4f;
        Castle castle = (Castle)GameStart.PlaceCastle();
        Assert.True(GameStart.Until(() => castle.isBuild, 400));
        return castle;
    }

    // A point off the middle of the screen is first brought there, as a notification click moves the camera.
    static void ClickInView(Vector3 p)
    {
        Vector3 v = Camera.main.WorldToViewportPoint(p);
        if (v.z < 0f || Mathf.Abs(v.x - 0.5f) > 0.3f || Mathf.Abs(v.y - 0.5f) > 0.3f)
        {
            GameStart.CameraTo(p);
        }
        GameStart.ClickWorld(p);
    }

    // Clicks the ground of the cell, beside whatever stands on it, until the cell is selected.
    static void SelectCell(MapCell cell)
    {
        foreach (Vector3 d in new[] { Vector3.zero, new Vector3(3f, 0f, 0f), new Vector3(-3f, 0f, 0f), new Vector3(0f, 0f, 3f), new Vector3(0f, 0f, -3f) })
        {
            if (!cell.IsPointInCell(cell.massCenter + d, MapCell.CellAreaType.INSIDE_ROUNDED)) continue;
            ClickInView(cell.massCenter + d);
            if (GameStart.Get(Map.instance, "m_selectedCell") == cell) return;
        }
    }

    // A cell whose inside holds a building's footprint round its centre.
    static bool Roomy(MapCell c)
    {
        return Roomy(c, 3.5f);
    }

    static bool Roomy(MapCell c, float half)
    {
        return new[] { -half, half }.All(d => c.IsPointInCell(c.massCenter + new Vector3(d, 0f, d), MapCell.CellAreaType.INSIDE_ROUNDED)
            && c.IsPointInCell(c.massCenter + new Vector3(d, 0f, -d), MapCell.CellAreaType.INSIDE_ROUNDED));
    }

    // Captures the nearest cell that passes the filter, first capturing the cells on the way to it: each is
    // selected by clicking its ground, then captured from the cell panel. Cells the click does not reach (a
    // building in front of them from the camera, neutrals) are passed over.
    static MapCell Capture(Func<MapCell, bool> want)
    {
        List<MapCell> tried = new List<MapCell>();
        Vector3 start = Map.instance.startCell.massCenter;
        for (int i = 0; i < 8; i++)
        {
            MapCell target = Map.instance.cells.Where(c => !c.captured && !c.blocked && !tried.Contains(c) && want(c))
                .OrderBy(c => Vector3.Distance(c.massCenter, start)).First();
            MapCell next = target.canBeExplored ? target : Map.instance.cells.Where(c => c.canBeExplored && !c.captured && !c.blocked && !tried.Contains(c))
                .OrderBy(c => Vector3.Distance(c.massCenter, target.massCenter)).First();
            SelectCell(next);
            try { GameHost.Click("Cell info/Capture"); }
            catch (ArgumentException) { }
            if (!next.captured) tried.Add(next);
            else if (next == target) return target;
        }
        throw new InvalidOperationException("no cell captured");
    }

    // Picks the building in the build menu and clicks it down in the middle of a captured cell.
    static BaseBuilding Place(string category, string name, MapCell cell)
    {
        try { GameHost.Find(category + " buildings/" + name); }
        catch (ArgumentException) { GameHost.Click("Categories/" + category); }
        GameHost.Click(category + " buildings/" + name);
        BaseBuilding ghost = Map.instance.notPlacedBuilding;
        ClickInView(cell.massCenter);
        Assert.Null(Map.instance.notPlacedBuilding);
        return ghost;
    }

    static BaseBuilding Built(BaseBuilding building)
    {
        Assert.True(GameStart.Until(() => building.isBuild, 1500), building.name + " not built");
        return building;
    }

    // Clicks the building, as the player does to open its panel.
    static void Select(BaseBuilding building)
    {
        ClickInView(building.position + Vector3.up * building.height * 0.5f);
        Assert.Contains(GameHost.ScreenTexts(), t => t.Contains("Building info/Name"));
    }

    [Fact]
    public void TopBarShowsTheStockAndTheStorageRoomCapsIt()
    {
        StartTown();
        ResourceManager rm = ResourceManager.instance;
        Assert.Equal(1000f, rm.foodLimit);
        Engine.SetInputString("greedisgood");
        GameHost.Execute("frames 20");

        Assert.Equal(new[] { 2000f, 1000f, 450f }, new[] { rm.goldLimit, rm.wood, rm.stone });
        Assert.InRange(rm.gold, 1999f, 2000f);
        Assert.Matches("ic_gold> (1999|2000)$", GameStart.Screen("Stats/Gold/Value"));
        Assert.EndsWith("ic_wood> 1000", GameStart.Screen("Stats/Wood/Value"));
        Assert.EndsWith("ic_stone> 450", GameStart.Screen("Stats/Stone/Value"));
        GameHost.Find("Notifications/" + NotificationType.TREASURY_LIMIT + "(Clone)");
        GameHost.Find("Notifications/" + NotificationType.WAREHOUSE_LIMIT + "(Clone)");
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void HighTaxBringsGoldPerWorkerAndCostsMoodPerWorker()
    {
        StartTown();
        BaseBuilding treasury = Built(Place("General", "Treasury", Capture(Roomy)));
        Select(treasury);
        int workers = WorkerManager.instance.workerCount;
        float gold = ResourceManager.instance.gold;
        GameHost.Execute("frames 150");
        float untaxed = ResourceManager.instance.gold - gold;

        GameHost.Click("Treasury/High tax");
        gold = ResourceManager.instance.gold;
        GameHost.Execute("frames 150");

        Assert.Equal(TaxType.MAX, TaxManager.instance.currentTax.type);
        Assert.Equal(workers * 2f, ResourceModifier.GetModificationsAmmount(ResourceType.GOLD, ResourceSourceCategory.GENERAL));
        Assert.True(ResourceManager.instance.gold - gold > untaxed + 1f);
        Assert.Equal(-workers, ResourceManager.instance.mood);
        Assert.EndsWith(">-" + workers + "</color>", GameStart.Screen("Stats/Mood/Value"));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void AHouseTakesInANewVillagerFromTheCastle()
    {
        StartTown();
        BaseBuilding house = Built(Place("General", "House", Capture(Roomy)));
        Assert.True(GameStart.Until(() => WorkerManager.instance.workerCount == 6, 600));
        GameHost.Execute("frames 5");

        WorkerAgent villager = WorkerManager.instance.workers.Last();
        Assert.Same(house, villager.home);
        Assert.Equal(0f, ResourceManager.instance.mood);
        // The top bar redraws a few frames after a change.
        Assert.True(GameStart.Until(() => GameStart.Screen("Stats/People/Value").EndsWith("ic_man> 6/10"), 100, 1));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void WorkersWithoutFoodGoHungryAndLowerTheMood()
    {
        StartTown();
        ResourceManager.instance.ChangeResource(ResourceType.FOOD, -ResourceManager.instance.food);
        GameHost.Execute("frames 30");

        int workers = WorkerManager.instance.workerCount;
        Assert.All(WorkerManager.instance.workers, w => Assert.True(w.HaveCondition(Conditions.HUNGRY)));
        Assert.Equal(-workers, ResourceManager.instance.mood);

        ResourceManager.instance.ChangeResource(ResourceType.FOOD, 50f);
        GameHost.Execute("frames 30");
        Assert.Equal(0f, ResourceManager.instance.mood);
    }

    static WorkerAgent WorkerAt(BaseBuilding building)
    {
        return WorkerManager.instance.workers.Single(w => w.workPlace == building);
    }

    [Fact]
    public void AnEmptySlotInTheBuildingPanelPullsInAFreeWorkerAndAFilledOneLetsHimGo()
    {
        StartTown();
        BaseBuilding tavern = Built(Place("General", "Tavern", Capture(Roomy)));
        Select(tavern);
        GameHost.Click("Workers/Worker 1");

        WorkerAgent bartender = WorkerAt(tavern);
        Assert.True(bartender.HaveCondition(Conditions.BARTENDER));
        Assert.True(GameStart.Until(() => tavern.workersInPlace.Contains(bartender) && (PrototypeType)GameStart.Get(bartender, "m_prototypeType") == PrototypeType.man_bartender, 400));
        Assert.Equal(1.5f, ResourceManager.instance.mood);

        GameHost.Click("Workers/Worker 1");
        GameHost.Execute("frames 10");
        Assert.Null(bartender.workPlace);
        Assert.True(bartender.HaveCondition(Conditions.WORKER));
        Assert.Empty(tavern.workersInPlace);
        Assert.Equal(0f, ResourceManager.instance.mood);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void ALumberjackChopsATreeAndCartsItsWoodToTheSawmill()
    {
        StartTown();
        BaseBuilding sawmill = Built(Place("Resources", "Sawmill", Capture(c => Roomy(c) && c.forest != null)));
        Select(sawmill);
        GameHost.Click("Workers/Worker 1");
        float wood = ResourceManager.instance.wood;

        Assert.True(GameStart.Until(() => ResourceManager.instance.wood > wood, 900));
        Assert.Equal(wood + GameSettings.TREE_PER_1_CART, ResourceManager.instance.wood);
        Assert.True(WorkerAt(sawmill).HaveCondition(Conditions.LUMBERJACK));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void APriestRaisesAFallenSoldier()
    {
        StartTown();
        BaseBuilding church = Built(Place("General", "Church", Capture(Roomy)));
        Select(church);
        GameHost.Click("Workers/Worker 1");
        Agent knight = Game.instance.agents.First(a => a.faction == Factions.PLAYER && !a.isWorker);
        knight.TakeDamage(new DamageData(100000f));
        GameHost.Execute("frames 30");
        Assert.EndsWith("ic_units>4 /<color=#ffcc00>1</color>", GameStart.Screen("Stats/Army/Value"));

        Assert.True(GameStart.Until(() => Game.instance.deadPlayerWariors.Count == 0, 900));
        Assert.False(knight.dead);
        Assert.EndsWith("ic_units>5 /<color=#ffcc00>0</color>", GameStart.Screen("Stats/Army/Value"));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void StorageRoomOfALevelThreeBuildingGoesWithIt()
    {
        Castle castle = StartTown();
        ResourceManager rm = ResourceManager.instance;
        Select(castle);
        GameHost.Click("Buttons/Level up");
        GameHost.Click("Buttons/Level up");
        Assert.Equal(3, castle.lvl);
        Assert.Equal(500f + 1500f * 2f, rm.goldLimit);

        castle.TakeDamage(new DamageData(1e6f));
        for (int i = 0; i < 40 && rm.goldLimit > 500f; i++) GameHost.Execute("frames 20");
        Assert.Equal(new[] { 500f, 400f, 150f, 500f }, new[] { rm.goldLimit, rm.woodLimit, rm.stoneLimit, rm.foodLimit });
    }

    static bool WildHerd(MapCell c)
    {
        return Roomy(c, 2f) && c.animalSpawner != null && (c.animalSpawner.type & ResourceType.WILD_ANIMAL) > 0;
    }

    [Fact]
    public void HuntersShootTheHerdOfTheirCellAndTheHutFeedsTheTown()
    {
        StartTown();
        MapCell forest = Capture(WildHerd);
        BaseBuilding hut = Built(Place("Resources", "Hunter hut", forest));
        Select(hut);
        GameHost.Click("Workers/Worker 1");
        GameHost.Click("Workers/Worker 2");
        List<WildAnimal> herd = forest.animalSpawner.animals.ToList();
        HunterHutResourceModifier meat = hut.GetComponent<HunterHutResourceModifier>();

        Assert.True(GameStart.Until(() => herd.Any(a => a == null || a.dead), 900));
        // A hunter picks up the meat of the animal he shot and carries it to the hut.
        Assert.True(GameStart.Until(() => WorkerManager.instance.workers.Any(w => w.workPlace == hut && w.HaveCondition(Conditions.HUNTER_WITH_MEAT)), 600));
        Assert.True(meat.active);
        Assert.Equal(2 * 10f, meat.ammountPerMinute);
        float food = ResourceManager.instance.food;
        GameHost.Execute("frames 50");
        Assert.True(ResourceManager.instance.food > food);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void AMarketTradesTheLeatherOfAHunterHutForGoldAndMood()
    {
        StartTown();
        BaseBuilding hut = Built(Place("Resources", "Hunter hut", Capture(WildHerd)));
        Market market = (Market)Place("General", "Market", Capture(Roomy));
        Select(hut);
        GameHost.Click("Workers/Worker 1");
        Built(market);
        Select(market);
        GameHost.Click("Workers/Worker 1");

        Assert.True(GameStart.Until(() => market.isWorking, 600));
        Select(hut);
        Select(market);
        Assert.True(market.currentResourceType == SpecialResourcesType.LEAGHER_BOAR || market.currentResourceType == SpecialResourcesType.LEAGHER_DEER);
        Assert.False(ResourceManager.instance.HaveFreeSpecResource());
        Assert.Equal(6f, ResourceModifier.GetModificationsAmmount(ResourceType.GOLD, true));
        Assert.Equal(1f, ResourceManager.instance.mood);
        Assert.EndsWith("ic_gold> 6", GameStart.Screen("Market/Gold"));
        Assert.Empty(Engine.LoggedErrors);
    }
    [Fact]
    public void DismissInTheUnitPanelSendsAWorkerFromHisWorkplaceBackToTheFreeWorkers()
    {
        StartTown();
        BaseBuilding tavern = Built(Place("General", "Tavern", Capture(Roomy)));
        Select(tavern);
        GameHost.Click("Workers/Worker 1");
        WorkerAgent bartender = WorkerAt(tavern);

        // Clicked on his way there, clear of the others, the bartender shows his panel with Dismiss.
        Time.timeScale = 1f;
        Assert.True(GameStart.Until(() => Game.instance.agents.All(a => a == bartender || Vector3.Distance(a.position, bartender.position) > 4f), 400, 5));
        CameraHolder.instance.GoTo(bartender.position, 100f);
        GameHost.Execute("frames 10");
        GameStart.ClickWorld(bartender.position + Vector3.up);
        GameHost.Click("Unit info/Dismiss");

        Assert.Null(bartender.workPlace);
        Assert.True(bartender.HaveCondition(Conditions.WORKER));
        Assert.DoesNotContain(GameHost.ScreenTexts(), t => t.Contains("Unit info/Dismiss"));
        Assert.Empty(Engine.LoggedErrors);
    }

    // Two markets near each other share a bonus area; the trader takes a free good and the player picks the other one
    // from the panel's goods slot: the market trades it for gold and mood.
    [Fact]
    public void TwoMarketsShareABonusAndTheGoodPickedInThePanelTradesForGoldAndMood()
    {
        StartTown();
        // The wood cheat typed, for the cells on the way to the herds and for the markets' cells.
        Engine.SetInputString("greedisgood");
        GameHost.Execute("frames 2");
        BaseBuilding hut = Built(Place("Resources", "Hunter hut", Capture(WildHerd)));
        BaseBuilding farm = Built(Place("Resources", "Farm", Capture(c => Roomy(c, 3f) && c.animalSpawner != null && (c.animalSpawner.type & ResourceType.FARM_ANIMAL) > 0)));
        Engine.SetInputString("greedisgood");
        GameHost.Execute("frames 2");
        Market first = (Market)Built(Place("General", "Market", Capture(c => Roomy(c, 2.5f))));
        // Markets share an area within twice their bonus radius (15 m) of each other.
        Market second = (Market)Built(Place("General", "Market", Capture(c => Roomy(c, 2.5f) && Vector3.Distance(c.massCenter, first.position) < 25f)));
        Select(farm);
        GameHost.Click("Workers/Worker 1");
        Select(hut);
        GameHost.Click("Workers/Worker 1");
        Assert.True(GameStart.Until(() => farm.workersInPlace.Count == 1 && hut.workersInPlace.Count == 1, 900));
        Select(first);
        GameHost.Click("Workers/Worker 1");
        Assert.True(GameStart.Until(() => first.isWorking, 600));
        Assert.Equal(new[] { 0.1f, 0.1f }, new[] { first.currentBonus, second.currentBonus });

        SpecialResourcesType leather = hut.GetComponent<ResourceBuilding>().specialResourcesType;
        SpecialResourcesType farmGood = farm.GetComponent<ResourceBuilding>().specialResourcesType;
        SpecialResourcesType other = first.currentResourceType == farmGood ? leather : farmGood;
        Select(first);
        GameHost.Click("Market/Goods");
        GameHost.Click("Products/" + other);

        Assert.Equal(other, first.currentResourceType);
        Assert.True(first.isWorking);
        Assert.Equal(6.6f, ResourceModifier.GetModificationsAmmount(ResourceType.GOLD, true), 3);
        Assert.EndsWith("ic_gold> 6.6000004", GameStart.Screen("Market/Gold"));
        Assert.Empty(Engine.LoggedErrors);
    }

    // A fishing house is refused in the lake and goes on its shore; its fisher walks to a chair there and fishes.
    [Fact]
    public void AFishingHouseGoesOnTheLakeShoreAndItsFisherFishes()
    {
        StartTown();
        MapCell cell = Capture(c => c.HaveResource(ResourceType.FISH) != null);
        Vector3 lake = cell.HaveResource(ResourceType.FISH).transform.position;
        GameHost.Click("Categories/Resources");
        GameHost.Click("Resources buildings/Fishing house");
        ClickInView(lake);
        Assert.NotNull(Map.instance.notPlacedBuilding);
        for (float d = 3f; d < 6f && Map.instance.notPlacedBuilding != null; d += 1f) ClickInView(lake + new Vector3(0f, 0f, d));
        BaseBuilding house = Built(Map.instance.GetBuildingsByType(BuildingType.FISH_HOUSE).Single());
        Select(house);
        GameHost.Click("Workers/Worker 1");

        WorkerAgent fisher = WorkerAt(house);
        Assert.True(GameStart.Until(() => house.workersInPlace.Contains(fisher), 900));
        Assert.True(fisher.HaveCondition(Conditions.FISHER));
        Assert.True(ResourceManager.instance.HaveFreeSpecResource());
        Assert.Empty(Engine.LoggedErrors);
    }
}
