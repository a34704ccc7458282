using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using Pathfinding;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Military and threats, each through a started game: castle placed, start units out.
public class MilitaryTests : IDisposable
{
    // The towns here run at 20 frames a second, so the long waits (construction, marches) take fewer frames.
    public void Dispose() { Engine.frameStep = 0.02f; }

    // A left click on a UI button: press and release land on the button, whose handler reads the release.
    static void ClickUi(string path, int button = 0)
    {
        Engine.pointerOverUI = true;
        GameHost.Execute("button down " + button);
        GameHost.Execute("frames 1");
        GameHost.Execute("button up " + button);
        GameHost.Execute("frames 1");
        GameHost.Click(path);
    }

    // A new game without tutorial: the castle placed from the build menu on the centre cell and built.
    static BaseBuilding StartTown()
    {
        GameStart.NewGame();
        return PlaceCastle();
    }

    static BaseBuilding PlaceCastle()
    {
        Engine.frameStep = 0.05f;
        BaseBuilding castle = GameStart.PlaceCastle();
        Assert.True(GameStart.Until(() => castle.isBuild && Soldiers().All(s => !s.HaveCondition(Conditions.STAND_IN_BUILDING)), 600));
        return castle;
    }

    // A new game without tutorial on the highest combat difficulty, chosen in the new-game settings.
    static void NewGameOnTheHighestDifficulty()
    {
        // This difficulty draws another map from GameStart's seed; seed 2's start cell lies at the terrain's height.
        GameStart.MainMenu(2);
        GameHost.Execute("click New game");
        GameHost.Execute("set New game settings/Combat difficulty " + (int)CombatDifficulty.DIVINITY);
        GameHost.Execute("set New game settings/Tutorial false");
        GameHost.Execute("click Start");
        GameHost.Execute("frames 30");
    }

    static List<Agent> Soldiers() { return Game.instance.agents.Where(a => a.faction == Factions.PLAYER && !(a is WorkerAgent)).ToList(); }

    static List<Agent> Orcs() { return Game.instance.GetAllEnemies(); }

    // Selects the roomiest free neighbour of the start cell with the mouse and captures it from the cell panel.
    static MapCell CaptureNeighbour()
    {
        MapCell cell = Map.instance.startCell.neighbors.Cast<MapCell>()
            .Where(c => !c.captured && !c.blocked && !c.occupiedNeutrals && c.resources.Count == 0).OrderByDescending(c => c.space).First();
        GameStart.ClickWorld(cell.massCenter);
        GameHost.Execute("click Cell info/Capture");
        Assert.True(cell.captured);
        return cell;
    }

    // Picks the building in the build menu, moves the mouse over the cell until the ghost may stand there, and clicks.
    static BaseBuilding Build(string category, string name, MapCell cell)
    {
        GameHost.Execute("click " + category);
        GameHost.Execute("click " + name);
        MethodInfo canPlace = typeof(Map).GetMethod("CanPlace", BindingFlags.Instance | BindingFlags.NonPublic);
        for (int r = 0; r < 6; r++)
        {
            for (int a = 0; a < 360; a += 30)
            {
                BaseBuilding ghost = Map.instance.notPlacedBuilding;
                GameStart.MouseWorld(cell.massCenter + Quaternion.Euler(0f, a, 0f) * new Vector3(0f, 0f, r));
                GameHost.Execute("frames 1");
                if (!(bool)canPlace.Invoke(Map.instance, new object[] { ghost, Map.instance.GetCell(ghost.position) })) continue;
                GameHost.Execute("button press 0");
                GameHost.Execute("frames 1");
                Assert.True(GameStart.Until(() => ghost.isBuild, 1500));
                return ghost;
            }
        }
        throw new InvalidOperationException("no room for " + name);
    }

    [Fact]
    public void ABarracksTakesPaymentUpFrontRefundsACancelAndTrainsAWorkerIntoAKnight()
    {
        StartTown();
        MilitaryBuilding barracks = (MilitaryBuilding)Build("Military", "Barracks", CaptureNeighbour());
        GameStart.ClickWorld(barracks.position);
        float gold = ResourceManager.instance.gold, price = barracks.GetUnitPrice(AgentType.KNIGHT).gold;
        int workers = WorkerManager.instance.workerCount, knights = Soldiers().Count;
        float upkeep = ResourceModifier.GetModificationsAmmount(ResourceType.GOLD, ResourceSourceCategory.MILITARY_TROOPS_SPENDING);

        ClickUi("Recruit/Melee units/Knight");
        ClickUi("Recruit/Melee units/Knight");
        Assert.Equal(2, barracks.recruitsInQueue);
        Assert.Equal(gold - 2 * price, ResourceManager.instance.gold, 1);
        ClickUi("Recruit/Melee units/Knight", 1);
        Assert.Equal(1, barracks.recruitsInQueue);
        Assert.Equal(gold - price, ResourceManager.instance.gold, 1);

        Assert.True(GameStart.Until(() => Soldiers().Count > knights, 1500));
        Agent recruit = Soldiers().Last();
        Assert.Equal(AgentType.KNIGHT, recruit.agentType);
        Assert.True(Vector3.Distance(barracks.position, recruit.position) < 10f);
        Assert.Equal(workers - 1, WorkerManager.instance.workerCount);
        Assert.Equal(0, barracks.recruitsInQueue);
        Assert.Equal(upkeep - price / 10f, ResourceModifier.GetModificationsAmmount(ResourceType.GOLD, ResourceSourceCategory.MILITARY_TROOPS_SPENDING), 2);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void KnightsThatMeetAnOrcFightItToDeathGainExperienceAndLeaveARagdoll()
    {
        StartTown();
        List<Agent> knights = Soldiers();
        Agent orc = EnemyManager.instance.CreateAgent(AgentType.AXEMAN, knights[0].position + new Vector3(3f, 0f, 0f));

        Assert.True(GameStart.Until(() => orc.dead, 400));
        Assert.All(knights, k => Assert.True(k.GetComponent<AgentLevelModifier>().currentExp > 0f));
        Assert.Contains(knights, k => k.health < k.maxHealth);
        Assert.NotNull(orc.ragdoll);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void ASiegeWorkshopSellsABallistaThatItsSiegeBuilderAssemblesOnAFreeSlot()
    {
        StartTown();
        SiegeWorkshop workshop = (SiegeWorkshop)Build("Military", "Siege workshop", CaptureNeighbour());
        GameStart.ClickWorld(workshop.position);
        GameHost.Click("Workers/Worker 1");
        float gold = ResourceManager.instance.gold, wood = ResourceManager.instance.wood;
        PriceData price = workshop.GetPrice(SiegeType.BALLISTA);

        ClickUi("Siege/Ballista");
        Assert.Equal(gold - price.gold, ResourceManager.instance.gold, 0);
        Assert.Equal(wood - price.wood, ResourceManager.instance.wood, 0);
        SiegeBuildPlace place = workshop.places[0];
        Assert.True(place.inProgress);
        Assert.False(workshop.places[1].inProgress);
        Assert.True(GameStart.Until(() => place.siegeBuilded, 600));
        Assert.Equal(SiegeType.BALLISTA, place.siegeType);
        Assert.True(WorkerManager.instance.workers.Single(w => w.workPlace == workshop).HaveCondition(Conditions.SIEGE_BUILDER));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void TheSummonSpellCallsFiveArchersWhereTheGroundIsClickedThenRechargesForTwentySeconds()
    {
        // The tutorial hands the player the spell after its army stage, which comes on the third day.
        GameStart.NewGame(tutorial: true);
        GameHost.Click("Tutorial/Dialogue/Next");
        BaseBuilding castle = PlaceCastle();
        for (int i = 0; i < 10 && TutorialGUI.instance.inProgress; i++) GameHost.Click("Tutorial/Dialogue/Next");
        // The day a save of the third day loads.
        EnemyManager.instance.wave = 3;
        GameHost.Execute("frames 1");
        Assert.True(TutorialArmy.STARTED);
        Assert.False(GameHost.Find("Magic").transform.Find("Summon spell").gameObject.activeSelf);
        for (int i = 0; i < 10 && !TutorialMagic.STARTED; i++) GameHost.Click("Tutorial/Dialogue/Next");
        GameHost.Execute("frames 1");
        Assert.True(TutorialMagic.STARTED);
        int archers = Soldiers().Count(a => a.agentType == AgentType.ARCHER);

        ClickUi("Magic/Summon spell");
        Vector3 target = castle.position + new Vector3(0f, 0f, -10f);
        GameStart.ClickWorld(target);
        List<Agent> summoned = Soldiers().Where(a => a.agentType == AgentType.ARCHER).ToList();
        Assert.Equal(archers + 5, summoned.Count);
        Assert.All(summoned, a => Assert.True(Vector3.Distance(a.position, target) < 3f));
        UnityEngine.UI.Button button = GameHost.Find("Magic/Summon spell").GetComponent<UnityEngine.UI.Button>();
        Assert.False(button.interactable);
        // The summoned archers shoot an orc that comes near (the tutorial town has no other soldiers).
        Agent orc = EnemyManager.instance.CreateAgent(AgentType.AXEMAN, target + new Vector3(10f, 0f, 0f));

        GameHost.Execute("frames 390");
        Assert.False(button.interactable);
        GameHost.Execute("frames 20");
        Assert.True(button.interactable);
        Assert.True(orc.dead);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void AtNightTheFirstWaveSpawnsWithTheDangerOfTheChosenDifficultyMarchesOnTheCastleAndIsGoneAtDawn()
    {
        NewGameOnTheHighestDifficulty();
        BaseBuilding castle = PlaceCastle();
        MapCell attackCell = EnemyManager.instance.startCell;
        Assert.NotNull(attackCell);
        Assert.False(attackCell.captured);

        // The day's end, as Game.UpdateDayTime calls it.
        Game.instance.NextPhase(true);
        Assert.True(GameStart.Until(() => Orcs().Count > 0, 300));
        Assert.All(Orcs(), o => Assert.True(Vector3.Distance(o.position, attackCell.massCenter) < 20f));
        Assert.True(GameStart.Until(() => EnemyManager.instance.allArmiesSpawned, 600));
        float danger = EnemyManager.instance.waveDanger;
        Assert.Equal(3f * (Mathf.Sqrt(20f * 50f) + Mathf.Pow(20f, 1.55f) / 200f), danger, 2);
        List<Agent> orcs = Orcs();
        Assert.InRange(orcs.Sum(o => EnemyManager.instance.GetRule(o.agentType).dangerCost), danger / 2f, danger);

        // They march on the castle: the nearest is 5 m nearer within 100 frames (archers stop in range, the others go on).
        float nearest = orcs.Min(o => Vector3.Distance(o.position, castle.position));
        Assert.True(GameStart.Until(() => orcs.Min(o => Vector3.Distance(o.position, castle.position)) < nearest - 5f, 100, 1));

        // The night's timer ends the wave: the orcs left fall, dawn comes and the next wave is readied.
        Assert.True(GameStart.Until(() => SunAndMoon.instance.isDay, 1200));
        Assert.Empty(Orcs());
        Assert.Equal(2, EnemyManager.instance.wave);
        Assert.Empty(Engine.LoggedErrors);
    }

    // The castle walled in: the ram stops outside the wall and batters it.
    [Fact]
    public void ABatteringRamTakesOnItsCrewRollsOnTheWalledCastleAndBattersTheWallFromOutside()
    {
        BaseBuilding castle = StartTown();
        List<BaseWallSegment> walls = WallInTheCastle();
        // A ram line with its axemen, as the developer panel's custom army sends it (CreateEnemyGUI.Create).
        EnemyArmyData army = ScriptableObject.CreateInstance<EnemyArmyData>();
        army.AddLine(AgentType.RAM, AgentType.AXEMAN, 80, 1f);
        EnemyManager.instance.SpawnEnemies(army);
        Assert.True(GameStart.Until(() => Orcs().Count == 5, 100));
        SiegeBase ram = (SiegeBase)Orcs().Single(o => o.agentType == AgentType.RAM);
        List<AliveObject> hit = new List<AliveObject>();
        ram.onDoDamage += (attacker, target) => hit.Add(target);
        float start = Vector3.Distance(ram.position, castle.position);

        Assert.True(GameStart.Until(() => Orcs().Count(o => o.HaveCondition(Conditions.NEAR_SIEGE)) == 4, 200));
        Assert.False(ram.HaveCondition(Conditions.SIEGE_CANT_MOVE));
        bool inside = false;
        Assert.True(GameStart.Until(() => { inside |= Map.instance.GetCell(ram.position) == Map.instance.startCell; return hit.Any(h => h is BaseWallSegment); }, 1500));
        Assert.False(inside);
        Assert.True(Vector3.Distance(ram.position, castle.position) < start - 20f);
        BaseWallSegment wall = (BaseWallSegment)hit.First(h => h is BaseWallSegment);
        Assert.Contains(wall, walls);
        Assert.True(wall.health < wall.maxHealth);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void WolvesRoamTheirDenCellAClearedCampPaysGoldAndFreesItADenFallingAtNightReleasesItsBoss()
    {
        BaseBuilding castle = StartTown();
        NeutralsSpawn den = Map.instance.buildings.OfType<NeutralsSpawn>().OrderBy(d => Vector3.Distance(d.position, castle.position)).First();
        MapCell cell = den.cell;
        List<Neutral> wolves = Game.instance.agents.OfType<Neutral>().Where(n => n.spawner == den).ToList();
        Assert.Equal(3, wolves.Count);
        Assert.True(cell.occupiedNeutrals);
        Vector3[] start = wolves.Select(w => w.position).ToArray();
        GameHost.Execute("frames 100");
        Assert.Contains(wolves, w => Vector3.Distance(w.position, start[wolves.IndexOf(w)]) > 1f);
        Assert.All(wolves, w => Assert.Equal(cell, Map.instance.GetCell(w.position)));

        // The hits the soldiers would land: first the den, which sinks and lets its wolves go, then the wolves.
        den.TakeDamage(new DamageData(den.maxHealth));
        Assert.True(GameStart.Until(() => wolves.All(w => w.spawner == null), 400));
        Assert.True(cell.occupiedNeutrals);
        float gold = ResourceManager.instance.gold;
        foreach (Neutral wolf in wolves) wolf.TakeDamage(new DamageData(wolf.maxHealth));
        GameHost.Execute("frames 5");
        Assert.False(cell.occupiedNeutrals);
        Assert.Equal(gold + 300f, ResourceManager.instance.gold, 0.5);

        // A den destroyed at night lets its boss out.
        NeutralsSpawn other = Map.instance.buildings.OfType<NeutralsSpawn>().Single(d => d != den);
        Game.instance.NextPhase(false);
        other.TakeDamage(new DamageData(other.maxHealth));
        Assert.Contains(Game.instance.agents.OfType<Neutral>(), n => n.isBoss && n.spawner == other && !n.dead);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void ATrebuchetBoughtAtTheWorkshopIsMountedOnATowerShellsAnOrcInRangeCostsUpkeepAndIsTakenOff()
    {
        StartTown();
        SiegeWorkshop workshop = (SiegeWorkshop)Build("Military", "Siege workshop", CaptureNeighbour());
        GameStart.ClickWorld(workshop.position);
        GameHost.Click("Workers/Worker 1");
        ClickUi("Siege/Trebuchet");
        Assert.True(GameStart.Until(() => workshop.HaveBuildedSiege(SiegeType.TREBUCHET), 900));

        // A wood tower on a corner of the town, then its panel's mount button.
        GameHost.Execute("click Wood tower");
        foreach (GameObject corner in Map.instance.startCell.cellPoints)
        {
            GameStart.ClickWorld(corner.transform.position);
            if (Map.instance.GetBuildingsByType(BuildingType.TOWER_WOOD).Count > 0) break;
        }
        Tower tower = (Tower)Map.instance.GetBuildingsByType(BuildingType.TOWER_WOOD).Single();
        Assert.True(GameStart.Until(() => tower.isBuild, 1500));
        GameStart.ClickWorld(tower.position + Vector3.up * tower.height * 0.9f);
        float gold = ResourceManager.instance.gold;
        ClickUi("Buttons/Mount trebuchet");
        TowerSiege trebuchet = tower.GetComponentInChildren<TowerSiege>();
        Assert.True(tower.haveTowerSiege);
        Assert.False(workshop.HaveBuildedSiege(SiegeType.TREBUCHET));
        PriceData price = trebuchet.GetComponent<PriceHolder>().price;
        Assert.Equal(-price.gold / 10f, ResourceModifier.GetModificationsAmmount(ResourceType.GOLD, ResourceSourceCategory.MILITARY_SIEGE_SPENDING), 2);

        // An orc between the engine's rings is shelled.
        Vector3 away = (tower.position - Map.instance.startCell.massCenter).normalized;
        Agent orc = EnemyManager.instance.CreateAgent(AgentType.AXEMAN, tower.position + new Vector3(away.x, 0f, away.z) * 20f);
        Assert.True(GameStart.Until(() => orc.health < orc.maxHealth, 600));

        gold = ResourceManager.instance.gold;
        ClickUi("Buttons/Remove engine");
        GameHost.Execute("frames 1");
        Assert.False(tower.haveTowerSiege);
        Assert.True(trebuchet == null);
        Assert.Equal(gold + price.gold / 2f, ResourceManager.instance.gold, 0);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void ACatapultStopsInRangeAndItsStonesHurtTheDefendersAroundWhereTheyLand()
    {
        Vector3 castle = StartTown().position;
        EnemyArmyData army = ScriptableObject.CreateInstance<EnemyArmyData>();
        army.AddLine(AgentType.CATAPULT, AgentType.AXEMAN, 70, 1f);
        EnemyManager.instance.SpawnEnemies(army);
        Assert.True(GameStart.Until(() => Orcs().Any(o => o.agentType == AgentType.CATAPULT), 100));
        SiegeBase catapult = (SiegeBase)Orcs().Single(o => o.agentType == AgentType.CATAPULT);
        // The army waits just outside the castle on the side the catapult comes from, where its stones land; the camera
        // is turned to look from that side.
        Vector3 side = catapult.position - castle;
        side.y = 0f;
        side.Normalize();
        CameraHolder.instance.Load(castle, Mathf.Atan2(-side.x, -side.z) * 180f / Mathf.PI);
        GameHost.Execute("click Whole army");
        GameStart.ClickWorld(castle + side * 5f, 1);

        // One stone hurts several knights, standing well away from the catapult.
        Assert.True(GameStart.Until(() => Soldiers().Count(k => k.health < k.maxHealth - 5f) >= 2, 1500));
        Assert.All(Soldiers(), k => Assert.True(Vector3.Distance(k.position, catapult.position) > 10f));
        Assert.Empty(Engine.LoggedErrors);
    }

    // Wall mode from the military menu on every edge of the castle's cell: the castle is walled in.
    static List<BaseWallSegment> WallInTheCastle()
    {
        MapCell start = Map.instance.startCell;
        var points = start.cellPoints;
        GameHost.Execute("click Categories/Military");
        for (int e = 0; e < points.Count; e++)
        {
            GameHost.Execute("click Wood wall");
            GameStart.MouseWorld(Vector3.Lerp(points[e].transform.position, points[(e + 1) % points.Count].transform.position, 0.5f));
            GameHost.Execute("frames 1");
            GameHost.Execute("button press 0");
            GameHost.Execute("button press 1");
            GameHost.Execute("frames 1");
        }
        Assert.True(GameStart.Until(() => start.m_aliveWalls.All(w => w.isBuild), 1500));
        return start.m_aliveWalls;
    }

    [Fact]
    public void ASiegeLadderIsPushedToAWallLeansOnItAndJoinsTheWallWalk()
    {
        StartTown();
        List<BaseWallSegment> walls = WallInTheCastle();
        EnemyArmyData army = ScriptableObject.CreateInstance<EnemyArmyData>();
        army.AddLine(AgentType.LADDER, AgentType.AXEMAN, 50, 1f);
        EnemyManager.instance.SpawnEnemies(army);
        Assert.True(GameStart.Until(() => Orcs().Any(o => o is SiegeLadder), 100));
        SiegeLadder ladder = Orcs().OfType<SiegeLadder>().Single();

        Assert.True(GameStart.Until(() => ladder.HaveCondition(Conditions.SIEGE_GRAPH_UPDATED), 1200));
        BaseWallSegment wall = (BaseWallSegment)ladder.enemy;
        Assert.Contains(wall, walls);
        Assert.True(ladder.HaveCondition(Conditions.SIEGE_STAND_NEAR_WALL));
        Assert.True(ladder.GetComponentInChildren<NodeLinkSiegeLadder>().isActiveAndEnabled);
        // The ladder's top is joined both ways to the wall's nearest place on its walk.
        CharacterWallPosition top = ladder.GetComponentsInChildren<CharacterWallPosition>().Last();
        CharacterWallPosition onWall = wall.GetClosestCharacterWallPositoin(top.position);
        Assert.Contains(onWall, top.connections);
        Assert.Contains(top, onWall.connections);
        Assert.Empty(Engine.LoggedErrors);
    }

    // The castle walled in on the highest difficulty: the night's wave brings ladders, and orcs climb one onto a wall's top.
    [Fact]
    public void ANightWaveBringsLaddersAndItsOrcsClimbOntoAWall()
    {
        NewGameOnTheHighestDifficulty();
        PlaceCastle();
        List<BaseWallSegment> walls = WallInTheCastle();

        Game.instance.NextPhase(true);
        Assert.True(GameStart.Until(() => Orcs().Any(o => o is SiegeLadder), 1500));
        // Up at the height of the walls' top (the ground around the castle is flat).
        float top = walls[0].position.y + walls[0].height;
        Assert.True(GameStart.Until(() => Orcs().Any(o => !(o is SiegeBase) && o.position.y > top - 0.5f), 3000));
        Assert.Empty(Engine.LoggedErrors);
    }
}
