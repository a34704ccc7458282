using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Economy and population, played through the scene: a new game, the castle placed and built, cells captured and
// buildings placed from the build menu, workers assigned from the building panel.
public class EconomyTests : IDisposable
{
    // The towns here run at 12.5 frames a second, so the long waits (walks, work) take fewer frames. Their buildings
    // are built by the builders, the insta-build turned off after the castle (an insta-built market gives its trader
    // no place near it).
    public EconomyTests() { Engine.frameStep = 0.08f; }

    public void Dispose() { Engine.frameStep = 0.02f; }

    [Fact]
    public void TopBarShowsTheStockAndTheStorageRoomCapsIt()
    {
        GameStart.StartTown();
        ResourceManager rm = ResourceManager.instance;
        Assert.Equal(1000f, rm.foodLimit);
        Assert.True(rm.gold < rm.goldLimit && rm.wood < rm.woodLimit && rm.stone < rm.stoneLimit);
        GameStart.Type("greedisgood");
        GameHost.Execute("frames 20");

        // 1000 of each is added, up to the storage caps.
        Assert.Equal(new[] { 2000f, 1000f, 450f }, new[] { rm.goldLimit, rm.wood, rm.stone });
        Assert.Equal(new[] { rm.woodLimit, rm.stoneLimit }, new[] { rm.wood, rm.stone });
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
        GameStart.StartTown();
        Game.instance.isInstaBuild = false;
        BaseBuilding treasury = GameStart.Built(GameStart.Place("General", "Treasury", GameStart.Capture()));
        GameStart.Select(treasury);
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

        // The four tax toggles are one group: choosing one turns the others off.
        Assert.False(GameHost.Find("Treasury/No tax").GetComponent<UnityEngine.UI.Toggle>().isOn);
        GameHost.Click("Treasury/No tax");
        Assert.Equal(TaxType.NONE, TaxManager.instance.currentTax.type);
        Assert.False(GameHost.Find("Treasury/High tax").GetComponent<UnityEngine.UI.Toggle>().isOn);
        GameHost.Click("Treasury/No tax");
        Assert.True(GameHost.Find("Treasury/No tax").GetComponent<UnityEngine.UI.Toggle>().isOn);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void AHouseTakesInANewVillagerFromTheCastle()
    {
        GameStart.StartTown();
        Game.instance.isInstaBuild = false;
        BaseBuilding house = GameStart.Built(GameStart.Place("General", "House", GameStart.Capture()));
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
        GameStart.StartTown();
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
        GameStart.StartTown();
        Game.instance.isInstaBuild = false;
        BaseBuilding tavern = GameStart.Built(GameStart.Place("General", "Tavern", GameStart.Capture()));
        GameStart.Select(tavern);
        GameHost.Click("Workers/Worker 1");

        WorkerAgent bartender = WorkerAt(tavern);
        Assert.True(bartender.HaveCondition(Conditions.BARTENDER));
        // In place, he changes into the bartender's clothes.
        Assert.True(GameStart.Until(() => tavern.workersInPlace.Contains(bartender) && PrototypeType.man_bartender.Equals(GameStart.Get(bartender, "m_prototypeType")), 400));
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
        GameStart.StartTown();
        Game.instance.isInstaBuild = false;
        BaseBuilding sawmill = GameStart.Built(GameStart.Place("Resources", "Sawmill", GameStart.Capture(c => GameStart.Roomy(c) && c.forest != null)));
        GameStart.Select(sawmill);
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
        GameStart.StartTown();
        Game.instance.isInstaBuild = false;
        BaseBuilding church = GameStart.Built(GameStart.Place("General", "Church", GameStart.Capture()));
        GameStart.Select(church);
        GameHost.Click("Workers/Worker 1");
        Agent knight = Game.instance.agents.First(a => a.faction == Factions.PLAYER && !a.isWorker);
        knight.TakeDamage(new DamageData(100000f));
        GameHost.Execute("frames 30");
        Assert.EndsWith("ic_units>4 /<color=#ffcc00>1</color>", GameStart.Screen("Stats/Army/Value"));

        Assert.True(GameStart.Until(() => Game.instance.deadPlayerWariors.Count == 0, 900));
        Assert.False(knight.dead);
        Assert.EndsWith("ic_units>5 /<color=#ffcc00>0</color>", GameStart.Screen("Stats/Army/Value"));
        // Its experience is listed (and saved) once.
        Assert.Single(LevelModifier.allModifiers, m => m == knight.GetComponent<AgentLevelModifier>());
        Assert.Empty(Engine.LoggedErrors);
    }

    // The castle's level up shows its price and takes it; level 3 (120 stone) is refused with the 60 stone left, and
    // taken once there is enough. The storage room of level 3 goes with the castle.
    [Fact]
    public void TheCastlesLevelsCostTheirPriceAndTheStorageRoomOfLevelThreeGoesWithIt()
    {
        Castle castle = GameStart.StartTown();
        ResourceManager rm = ResourceManager.instance;
        float[] stock = { rm.wood, rm.stone, rm.gold };
        GameStart.Select(castle);
        GameHost.Execute("hover Buttons/Level up");
        Assert.EndsWith("ic_wood> 150 <sprite name=ic_stone> 90 <sprite name=ic_gold> 75", GameStart.Screen("Button price info(Clone)/Price/Value"));
        GameHost.Click("Buttons/Level up");
        // The gold also pays the upkeep of the click's frames.
        Assert.Equal(new[] { stock[0] - 150f, stock[1] - 90f }, new[] { rm.wood, rm.stone });
        Assert.InRange(rm.gold, stock[2] - 76f, stock[2] - 75f);
        GameHost.Click("Buttons/Level up");
        Assert.Equal(2, castle.lvl);
        Assert.Equal(stock[1] - 90f, rm.stone);
        GameStart.Type("greedisgood");
        stock = new[] { rm.wood, rm.stone, rm.gold };
        GameHost.Click("Buttons/Level up");
        Assert.Equal(3, castle.lvl);
        Assert.Equal(new[] { stock[0] - 200f, stock[1] - 120f }, new[] { rm.wood, rm.stone });
        Assert.InRange(rm.gold, stock[2] - 101f, stock[2] - 100f);
        Assert.Equal(500f + 1500f * 2f, rm.goldLimit);

        castle.TakeDamage(new DamageData(1e6f));
        for (int i = 0; i < 40 && rm.goldLimit > 500f; i++) GameHost.Execute("frames 20");
        Assert.Equal(new[] { 500f, 400f, 150f, 500f }, new[] { rm.goldLimit, rm.woodLimit, rm.stoneLimit, rm.foodLimit });
    }

    // A farm, a stone mine and a hunter hut are refused in the start cell, which holds none of their resources: the ghost
    // stays, shown as can't place. A stone mine goes on a cell with its rock, and its miner digs stone there.
    [Fact]
    public void ResourceBuildingsAreRefusedWhereTheirResourceIsNotAndAMineDigsTheRockOfItsCell()
    {
        Castle castle = GameStart.StartTown();
        foreach (string button in new[] { "Farm", "Stone mine", "Hunter hut" })
        {
            GameStart.Pick("Resources", button);
            BaseBuilding ghost = Map.instance.notPlacedBuilding;
            GameStart.ClickInView(castle.position + new Vector3(0f, 0f, 8.5f));
            Assert.Same(ghost, Map.instance.notPlacedBuilding);
            Assert.True((bool)GameStart.Get(ghost, "m_cantPlaceMaterial"));
            GameHost.Execute("button press 1");
        }
        Assert.Equal(new[] { castle }, Map.instance.startCell.buildings);

        BaseBuilding mine = GameStart.Place("Resources", "Stone mine", GameStart.Capture(c => GameStart.Roomy(c) && c.HaveResource(ResourceType.STONE) != null));
        GameStart.Select(mine);
        GameHost.Click("Workers/Worker 1");
        float stone = ResourceManager.instance.stone;
        Assert.True(GameStart.Until(() => ResourceManager.instance.stone > stone, 900));
        Assert.Empty(Engine.LoggedErrors);
    }

    static bool WildHerd(MapCell c)
    {
        return GameStart.Roomy(c, 2f) && c.animalSpawner != null && (c.animalSpawner.type & ResourceType.WILD_ANIMAL) > 0;
    }

    [Fact]
    public void HuntersShootTheHerdOfTheirCellAndTheHutFeedsTheTown()
    {
        GameStart.StartTown();
        Game.instance.isInstaBuild = false;
        MapCell forest = GameStart.Capture(WildHerd);
        BaseBuilding hut = GameStart.Built(GameStart.Place("Resources", "Hunter hut", forest));
        GameStart.Select(hut);
        GameHost.Click("Workers/Worker 1");
        GameHost.Click("Workers/Worker 2");
        List<WildAnimal> herd = forest.animalSpawner.animals.ToList();
        HunterHutResourceModifier meat = hut.GetComponent<HunterHutResourceModifier>();

        Assert.True(GameStart.Until(() => herd.Any(a => a == null || a.dead), 900));
        // A hunter picks up the meat of the animal he shot and carries it to the hut.
        Assert.True(GameStart.Until(() => WorkerManager.instance.workers.Any(w => w.workPlace == hut && w.HaveCondition(Conditions.HUNTER_WITH_MEAT)), 600));
        Assert.True(meat.active);
        // Both hunters at work, 10 a minute each.
        Assert.True(GameStart.Until(() => meat.ammountPerMinute == 2 * 10f, 600));
        float food = ResourceManager.instance.food;
        GameHost.Execute("frames 50");
        Assert.True(ResourceManager.instance.food > food);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void AMarketTradesTheLeatherOfAHunterHutForGoldAndMood()
    {
        GameStart.StartTown();
        Game.instance.isInstaBuild = false;
        BaseBuilding hut = GameStart.Built(GameStart.Place("Resources", "Hunter hut", GameStart.Capture(WildHerd)));
        Market market = (Market)GameStart.Place("General", "Market", GameStart.Capture());
        GameStart.Select(hut);
        GameHost.Click("Workers/Worker 1");
        GameStart.Built(market);
        GameStart.Select(market);
        GameHost.Click("Workers/Worker 1");

        Assert.True(GameStart.Until(() => market.isWorking, 600));
        Assert.True(market.currentResourceType == SpecialResourcesType.LEAGHER_BOAR || market.currentResourceType == SpecialResourcesType.LEAGHER_DEER);
        Assert.False(ResourceManager.instance.HaveFreeSpecResource());
        Assert.Equal(6f, ResourceModifier.GetModificationsAmmount(ResourceType.GOLD, true));
        Assert.Equal(1f, ResourceManager.instance.mood);
        // The panel, open since the trader was called, shows what he earns.
        Assert.EndsWith("ic_gold> 6", GameStart.Screen("Market/Gold"));
        Assert.EndsWith("mood_ok> 1", GameStart.Screen("Market/Mood"));

        // A second unit of the good that comes and goes (a second hut's hunter) leaves the market its own.
        SpecialResourcesType good = market.currentResourceType;
        ResourceManager.instance.AddSpecialResource(good);
        ResourceManager.instance.RemoveSpecialResource(good);
        GameHost.Execute("frames 5");
        Assert.Equal(good, market.currentResourceType);
        Assert.True(market.isWorking);
        Assert.Empty(Engine.LoggedErrors);
    }
    [Fact]
    public void DismissInTheUnitPanelSendsAWorkerFromHisWorkplaceBackToTheFreeWorkers()
    {
        GameStart.StartTown();
        Game.instance.isInstaBuild = false;
        BaseBuilding tavern = GameStart.Built(GameStart.Place("General", "Tavern", GameStart.Capture()));
        GameStart.Select(tavern);
        GameHost.Click("Workers/Worker 1");
        WorkerAgent bartender = WorkerAt(tavern);

        // Clicked on his way there, clear of the others, the bartender shows his panel with Dismiss.
        Engine.frameStep = 0.02f;
        Assert.True(GameStart.Until(() => Game.instance.agents.All(a => a == bartender || Vector3.Distance(a.position, bartender.position) > 4f), 400, 5));
        GameStart.CameraTo(bartender.position);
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
        GameStart.StartTown();
        Game.instance.isInstaBuild = false;
        // The wood cheat typed, for the cells on the way to the herds and for the markets' cells.
        GameStart.Type("greedisgood");
        BaseBuilding hut = GameStart.Built(GameStart.Place("Resources", "Hunter hut", GameStart.Capture(WildHerd)));
        BaseBuilding farm = GameStart.Built(GameStart.Place("Resources", "Farm", GameStart.Capture(c => GameStart.Roomy(c, 3f) && c.animalSpawner != null && (c.animalSpawner.type & ResourceType.FARM_ANIMAL) > 0)));
        GameStart.Type("greedisgood");
        Market first = (Market)GameStart.Built(GameStart.Place("General", "Market", GameStart.Capture(c => GameStart.Roomy(c, 2.5f))));
        // Markets share an area within twice their bonus radius (15 m) of each other.
        Market second = (Market)GameStart.Built(GameStart.Place("General", "Market", GameStart.Capture(c => GameStart.Roomy(c, 2.5f) && Vector3.Distance(c.massCenter, first.position) < 25f)));
        GameStart.Select(farm);
        GameHost.Click("Workers/Worker 1");
        GameStart.Select(hut);
        GameHost.Click("Workers/Worker 1");
        Assert.True(GameStart.Until(() => farm.workersInPlace.Count == 1 && hut.workersInPlace.Count == 1, 900));
        GameStart.Select(first);
        GameHost.Click("Workers/Worker 1");
        Assert.True(GameStart.Until(() => first.isWorking, 600));
        Assert.Equal(new[] { 0.1f, 0.1f }, new[] { first.currentBonus, second.currentBonus });

        SpecialResourcesType leather = hut.GetComponent<ResourceBuilding>().specialResourcesType;
        SpecialResourcesType farmGood = farm.GetComponent<ResourceBuilding>().specialResourcesType;
        SpecialResourcesType other = first.currentResourceType == farmGood ? leather : farmGood;
        GameStart.Select(first);
        GameHost.Click("Market/Goods");
        GameHost.Click("Products/" + other);

        Assert.Equal(other, first.currentResourceType);
        Assert.True(first.isWorking);
        Assert.Equal(6.6f, ResourceModifier.GetModificationsAmmount(ResourceType.GOLD, true), 3);
        Assert.EndsWith("ic_gold> 6.6000004", GameStart.Screen("Market/Gold"));
        Assert.Empty(Engine.LoggedErrors);
    }

    // A fishing house is refused in the lake and goes on its shore; its fisher walks to a chair there and fishes, and the town's
    // food counts his catch.
    [Fact]
    public void AFishingHouseGoesOnTheLakeShoreAndItsFisherFishes()
    {
        GameStart.StartTown();
        MapCell cell = GameStart.Capture(c => c.HaveResource(ResourceType.FISH) != null);
        Vector3 lake = cell.HaveResource(ResourceType.FISH).transform.position;
        GameHost.Click("Categories/Resources");
        GameHost.Click("Resources buildings/Fishing house");
        GameStart.ClickInView(lake);
        Assert.NotNull(Map.instance.notPlacedBuilding);
        for (float d = 3f; d < 6f && Map.instance.notPlacedBuilding != null; d += 1f) GameStart.ClickInView(lake + new Vector3(0f, 0f, d));
        BaseBuilding house = GameStart.Built(Map.instance.GetBuildingsByType(BuildingType.FISH_HOUSE).Single());
        GameStart.Select(house);
        GameHost.Click("Workers/Worker 1");

        WorkerAgent fisher = WorkerAt(house);
        Assert.True(GameStart.Until(() => house.workersInPlace.Contains(fisher), 900));
        Assert.True(fisher.HaveCondition(Conditions.FISHER));
        Assert.True(ResourceManager.instance.HaveFreeSpecResource());
        // The food window counts the fish as food, and what the villagers eat.
        GameHost.Execute("hover Stats/Food");
        Assert.EndsWith("ic_food\">10 / min", GameStart.Screen("Food info(Clone)/Rows/Produced/Value/Text"));
        Assert.EndsWith("ic_food\">-" + WorkerManager.instance.workerCount + " / min", GameStart.Screen("Food info(Clone)/Rows/Eaten/Value/Text"));
        Assert.Empty(Engine.LoggedErrors);
    }
}
