using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using Pathfinding;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Military and threats, each through a started game: castle placed, start units out.
public class MilitaryTests : IDisposable
{
    // The towns here run at 20 frames a second, so the long waits (marches, fights) take fewer frames.
    public MilitaryTests() { Engine.frameStep = 0.05f; }

    public void Dispose() { Engine.frameStep = 0.02f; }

    // A click on a UI button: the pointer on it, press and release land on the button, whose handler reads the release.
    static void ClickUi(string path, int button = 0)
    {
        GameHost.Execute("hover " + path);
        GameHost.Execute("button down " + button);
        GameHost.Execute("frames 1");
        GameHost.Execute("button up " + button);
        GameHost.Execute("frames 1");
        GameHost.Click(path);
    }

    static List<Agent> Orcs() { return Game.instance.GetAllEnemies(); }

    // A military building placed on a free cell captured next to the town, and built.
    static BaseBuilding Build(string name)
    {
        MapCell cell = GameStart.Capture(c => !c.occupiedNeutrals && c.resources.Count == 0 && GameStart.Roomy(c));
        return GameStart.Built(GameStart.Place("Military", name, cell));
    }

    // A wood tower on the first corner of the town that takes it, and built.
    static Tower WoodTower()
    {
        GameHost.Execute("click Wood tower");
        foreach (GameObject corner in Map.instance.startCell.cellPoints)
        {
            GameStart.ClickWorld(corner.transform.position);
            if (Map.instance.GetBuildingsByType(BuildingType.TOWER_WOOD).Count > 0) break;
        }
        Tower tower = (Tower)Map.instance.GetBuildingsByType(BuildingType.TOWER_WOOD).Single();
        Assert.True(GameStart.Until(() => tower.isBuild, 1500));
        return tower;
    }

    [Fact]
    public void ABarracksTakesPaymentUpFrontRefundsACancelAndTrainsAWorkerIntoAKnight()
    {
        GameStart.StartTown();
        MilitaryBuilding barracks = (MilitaryBuilding)Build("Barracks");
        GameStart.Select(barracks);
        float gold = ResourceManager.instance.gold, price = barracks.GetUnitPrice(AgentType.KNIGHT).gold;
        int workers = WorkerManager.instance.workerCount, knights = GameStart.Soldiers().Count;
        float upkeep = ResourceModifier.GetModificationsAmmount(ResourceType.GOLD, ResourceSourceCategory.MILITARY_TROOPS_SPENDING);

        ClickUi("Recruit/Melee units/Knight");
        ClickUi("Recruit/Melee units/Knight");
        Assert.Equal(2, barracks.recruitsInQueue);
        // Paid up front (less at most 1 gold of the troops' upkeep over the frames the clicks take).
        Assert.InRange(ResourceManager.instance.gold, gold - 2 * price - 1f, gold - 2 * price + 0.1f);
        ClickUi("Recruit/Melee units/Knight", 1);
        Assert.Equal(1, barracks.recruitsInQueue);
        Assert.InRange(ResourceManager.instance.gold, gold - price - 1f, gold - price + 0.1f);

        Assert.True(GameStart.Until(() => GameStart.Soldiers().Count > knights, 1500));
        Agent recruit = GameStart.Soldiers().Last();
        Assert.Equal(AgentType.KNIGHT, recruit.agentType);
        Assert.True(Vector3.Distance(barracks.position, recruit.position) < 10f);
        Assert.Equal(workers - 1, WorkerManager.instance.workerCount);
        Assert.Equal(0, barracks.recruitsInQueue);
        Assert.Equal(upkeep - price / 10f, ResourceModifier.GetModificationsAmmount(ResourceType.GOLD, ResourceSourceCategory.MILITARY_TROOPS_SPENDING), 2);
        Assert.Empty(Engine.LoggedErrors);
    }

    // A barracks of level two takes four recruits at once, one more than its training places: the fourth waits.
    [Fact]
    public void ALevelTwoBarracksTrainsFourRecruits()
    {
        GameStart.StartTown();
        MilitaryBuilding barracks = (MilitaryBuilding)Build("Barracks");
        GameStart.Set(ResourceManager.instance, "m_gold", 5000f);
        GameStart.Select(barracks);
        GameHost.Click("Buttons/Level up");
        GameHost.Execute("frames 50");
        GameStart.Select(barracks);
        int knights = GameStart.Soldiers().Count;
        for (int i = 0; i < 4; i++) ClickUi("Recruit/Melee units/Knight");

        Assert.True(GameStart.Until(() => GameStart.Soldiers().Count == knights + 4, 3000));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void KnightsThatMeetAnOrcFightItToDeathGainExperienceAndLeaveARagdoll()
    {
        GameStart.StartTown();
        List<Agent> knights = GameStart.Soldiers();
        Agent orc = EnemyManager.instance.CreateAgent(AgentType.AXEMAN, knights[0].position + new Vector3(3f, 0f, 0f));

        Assert.True(GameStart.Until(() => orc.dead, 400));
        Assert.All(knights, k => Assert.True(k.GetComponent<AgentLevelModifier>().currentExp > 0f));
        Assert.Contains(knights, k => k.health < k.maxHealth);
        Assert.NotNull(orc.ragdoll);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void ArchersOrderedBehindTheKnightsShootPastThemAndKillAnOrc()
    {
        BaseBuilding castle = GameStart.StartTown();
        List<Agent> knights = GameStart.Soldiers();
        Vector3 dir = knights[0].position - castle.position;
        dir.y = 0f;
        // The range on a cell on the castle's other side, out of the way of the fight.
        MapCell cell = GameStart.Capture(c => !c.occupiedNeutrals && c.resources.Count == 0 && GameStart.Roomy(c) && Vector3.Dot(c.massCenter - castle.position, dir) < 0f);
        GameStart.Select(GameStart.Built(GameStart.Place("Military", "Archery range", cell)));
        ClickUi("Recruit/Ranged units/Archer");
        ClickUi("Recruit/Ranged units/Archer");
        Assert.True(GameStart.Until(() => GameStart.Soldiers().Count == knights.Count + 2, 1500));
        List<Agent> archers = GameStart.Soldiers().Except(knights).ToList();
        // The knights a line in front of the castle, the archers 3 m behind them; an orc comes at them.
        Vector3 front = castle.position + dir.normalized * 10f;
        GameHost.Click("Army/Knights");
        GameStart.ClickInView(front, 1);
        GameHost.Click("Army/Archers");
        Vector3 behind = front - dir.normalized * 3f;
        GameStart.ClickInView(behind, 1);
        Assert.True(GameStart.Until(() => archers.All(a => Vector3.Distance(a.position, behind) < 2f), 1000));
        List<AliveObject> hits = new List<AliveObject>();
        archers.ForEach(a => a.onDoDamage += (archer, target) => hits.Add(target));
        Agent orc = EnemyManager.instance.CreateAgent(AgentType.AXEMAN, front + dir.normalized * 16f);

        Assert.True(GameStart.Until(() => orc.dead, 400));
        Assert.NotEmpty(hits);
        Assert.All(hits, target => Assert.Same(orc, target));
        Assert.All(archers, a => Assert.Equal(a.maxHealth, a.health));
        Assert.Empty(Engine.LoggedErrors);
    }

    // The castle walled in, an archery range inside whose training targets lie beyond the south wall (seed 8): the
    // archers' practice arrows and their shots at orc archers outside spare the wall.
    [Fact]
    public void ArchersInsideTheWallsShootPastThemWithoutHurtingThem()
    {
        GameStart.StartTown();
        List<BaseWallSegment> walls = WallInTheCastle();
        GameStart.Pick("Military", "Archery range");
        GameStart.ClickInView(new Vector3(128f, 6f, 104f));
        BaseBuilding range = GameStart.Built(Map.instance.GetBuildingsByType(BuildingType.BARRACK_RANGED).Single());
        GameStart.Select(range);
        int soldiers = GameStart.Soldiers().Count;
        ClickUi("Recruit/Ranged units/Archer");
        ClickUi("Recruit/Ranged units/Archer");
        Assert.True(GameStart.Until(() => GameStart.Soldiers().Count == soldiers + 2, 1500));
        List<Agent> archers = GameStart.Soldiers().Where(a => a.agentType == AgentType.ARCHER).ToList();
        List<AliveObject> hits = new List<AliveObject>();
        archers.ForEach(a => a.onDoDamage += (archer, target) => hits.Add(target));
        GameHost.Execute("frames 300");
        Assert.All(walls, w => Assert.Equal(w.maxHealth, w.health));

        // Two orc archers beyond the south wall, in the archers' reach.
        Vector3 target = range.transform.Find("training place 2/target").position;
        for (int i = 0; i < 2; i++) EnemyManager.instance.CreateAgent(AgentType.ENEMY_ARCHER, target + new Vector3(i, 0f, -5f));
        Assert.True(GameStart.Until(() => hits.Any(h => h is Agent), 600));
        Assert.DoesNotContain(hits, h => h is BaseBuilding);
        Assert.Empty(Engine.LoggedErrors);
    }

    // Orc archers on the far bank of a lake shoot across it at knights on the near bank.
    [Fact]
    public void OrcArchersByALakeShootOverItAtOurKnights()
    {
        BaseBuilding castle = GameStart.StartTown();
        Lake lake = Map.instance.cells.SelectMany(c => c.resources).OfType<Lake>().OrderBy(l => Vector3.Distance(l.transform.position, castle.position)).First();
        Vector3 toCastle = castle.position - lake.transform.position;
        toCastle.y = 0f;
        toCastle.Normalize();
        Vector3 bank = lake.transform.position + toCastle * 7f;
        GameHost.Click("Army/Knights");
        GameStart.ClickInView(bank, 1);
        Assert.True(GameStart.Until(() => GameStart.Soldiers().All(k => Vector3.Distance(k.position, bank) < 3f), 600));
        List<AliveObject> hits = new List<AliveObject>();
        for (int i = 0; i < 2; i++)
        {
            Agent orc = EnemyManager.instance.CreateAgent(AgentType.ENEMY_ARCHER, lake.transform.position - toCastle * 6f + new Vector3(0f, 0f, i));
            orc.onDoDamage += (archer, target) => hits.Add(target);
        }

        Assert.True(GameStart.Until(() => hits.Any(h => GameStart.Soldiers().Contains(h)), 300));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void ASiegeWorkshopSellsABallistaThatItsSiegeBuilderAssemblesOnAFreeSlot()
    {
        GameStart.StartTown();
        SiegeWorkshop workshop = (SiegeWorkshop)Build("Siege workshop");
        GameStart.Select(workshop);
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
        BaseBuilding castle = GameStart.BuiltCastle();
        for (int i = 0; i < 10 && TutorialGUI.instance.inProgress; i++) GameHost.Click("Tutorial/Dialogue/Next");
        // The day a save of the third day loads.
        EnemyManager.instance.wave = 3;
        GameHost.Execute("frames 1");
        Assert.True(TutorialArmy.STARTED);
        Assert.False(GameHost.Find("Magic").transform.Find("Summon spell").gameObject.activeSelf);
        for (int i = 0; i < 10 && !TutorialMagic.STARTED; i++) GameHost.Click("Tutorial/Dialogue/Next");
        GameHost.Execute("frames 1");
        Assert.True(TutorialMagic.STARTED);
        int archers = GameStart.Soldiers().Count(a => a.agentType == AgentType.ARCHER);

        ClickUi("Magic/Summon spell");
        Vector3 target = castle.position + new Vector3(0f, 0f, -10f);
        GameStart.ClickWorld(target);
        List<Agent> summoned = GameStart.Soldiers().Where(a => a.agentType == AgentType.ARCHER).ToList();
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
        // This difficulty draws another map from the seed; seed 2's start cell lies at the terrain's height.
        GameStart.MainMenu(2);
        GameStart.NewGameFromMenu("Combat difficulty " + (int)CombatDifficulty.DIVINITY);
        BaseBuilding castle = GameStart.BuiltCastle();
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

    // The developers' custom army (CreateEnemyGUI.Create): a line of six axemen stands in one squad three abreast and two
    // rows deep, as its line data's size and row count shape it.
    [Fact]
    public void ACustomArmysAxemenStandInASquadShapedByTheirLineData()
    {
        GameStart.StartTown();
        EnemyArmyData army = ScriptableObject.CreateInstance<EnemyArmyData>();
        army.AddLine(AgentType.AXEMAN, AgentType.AXEMAN, 60, 1f);
        EnemyManager.instance.SpawnEnemies(army);
        Assert.True(GameStart.Until(() => Orcs().Count == 6, 100));
        Transform helper = EnemyManager.instance.helperTransform;
        Assert.Equal(new[] { 3, 3 }, Orcs().GroupBy(o => Mathf.RoundToInt(helper.InverseTransformPoint(o.targetPositionInArmy).z)).Select(r => r.Count()));
        Assert.Empty(Engine.LoggedErrors);
    }

    // The castle walled in: the ram stops outside the wall and batters it.
    [Fact]
    public void ABatteringRamTakesOnItsCrewRollsOnTheWalledCastleAndBattersTheWallFromOutside()
    {
        BaseBuilding castle = GameStart.StartTown();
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
        BaseBuilding castle = GameStart.StartTown();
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
        GameStart.StartTown();
        SiegeWorkshop workshop = (SiegeWorkshop)Build("Siege workshop");
        GameStart.Select(workshop);
        GameHost.Click("Workers/Worker 1");
        ClickUi("Siege/Trebuchet");
        Assert.True(GameStart.Until(() => workshop.HaveBuildedSiege(SiegeType.TREBUCHET), 900));

        // A wood tower on a corner of the town, then its panel's mount button.
        Tower tower = WoodTower();
        GameStart.Select(tower);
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
        // Half the price back, less the upkeep of the click's frames.
        Assert.InRange(ResourceManager.instance.gold - gold, price.gold / 2f - 1f, price.gold / 2f);
        Assert.Empty(Engine.LoggedErrors);
    }

    // Archers right-clicked onto a wood tower whose ground door is open climb to places on its top and shoot an orc from
    // there, which comes up the ladder to fight them.
    [Fact]
    public void ArchersSentIntoATowerStandOnItsTopShootAnOrcAndFightItThere()
    {
        GameStart.StartTown();
        GameStart.Select(Build("Archery range"));
        for (int i = 0; i < 3; i++) ClickUi("Recruit/Ranged units/Archer");
        Assert.True(GameStart.Until(() => GameStart.Soldiers().Count(a => a.agentType == AgentType.ARCHER) == 3, 1500));
        List<Agent> archers = GameStart.Soldiers().Where(a => a.agentType == AgentType.ARCHER).ToList();
        Tower tower = WoodTower();
        GameStart.Select(tower);
        GameHost.Click("Buttons/Ground door");

        GameHost.Click("Army/Archers");
        GameStart.ClickInView(tower.position + Vector3.up * tower.height, 1);
        Assert.All(archers, a => Assert.True(a.finalTargetWallPosition.building == tower && a.finalTargetWallPosition.isOnTopOfTower));
        Assert.True(GameStart.Until(() => GameStart.OnTheirPlaces(archers), 600));
        List<AliveObject> hits = new List<AliveObject>();
        archers.ForEach(a => a.onDoDamage += (archer, target) => hits.Add(target));
        Vector3 away = tower.position - Map.instance.startCell.massCenter;
        Agent orc = EnemyManager.instance.CreateAgent(AgentType.AXEMAN, tower.position + new Vector3(away.x, 0f, away.z).normalized * 15f);

        Assert.True(GameStart.Until(() => hits.Contains(orc), 400));
        // The orc climbs the ground door's ladder and fights them on the top.
        Assert.True(GameStart.Until(() => archers.Any(a => a.health < a.maxHealth), 900), "orc at " + orc.position);
        Assert.Equal(SurfaceType.TOP_OF_TOWER_OR_GATE, orc.surfaceType);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void ACatapultStopsInRangeAndItsStonesHurtTheDefendersAroundWhereTheyLand()
    {
        Vector3 castle = GameStart.StartTown().position;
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
        Assert.True(GameStart.Until(() => GameStart.Soldiers().Count(k => k.health < k.maxHealth - 5f) >= 2, 1500));
        Assert.All(GameStart.Soldiers(), k => Assert.True(Vector3.Distance(k.position, catapult.position) > 10f));
        Assert.Empty(Engine.LoggedErrors);
    }

    // The town's knights fallen (the developers' unit panel): a catapult army's stones land on the castle and wear it down.
    [Fact]
    public void ACatapultsStonesWearDownTheCastle()
    {
        GameStart.NewGame();
        GameStart.DevFeatures();
        BaseBuilding castle = GameStart.BuiltCastle();
        foreach (Agent knight in GameStart.Soldiers())
        {
            GameStart.ClickWorld(knight.position + Vector3.up);
            GameHost.Click("Unit info/Dev/Die");
        }
        Assert.Empty(GameStart.Soldiers().Where(k => !k.dead));
        EnemyArmyData army = ScriptableObject.CreateInstance<EnemyArmyData>();
        army.AddLine(AgentType.CATAPULT, AgentType.AXEMAN, 70, 1f);
        EnemyManager.instance.SpawnEnemies(army);

        Assert.True(GameStart.Until(() => castle.health < castle.maxHealth, 1500));
        Assert.All(Orcs(), o => Assert.True(Vector3.Distance(o.position, castle.position) > 10f));
        Assert.Empty(Engine.LoggedErrors);
    }

    // Wall mode from the military menu on every edge of the castle's cell: the castle is walled in.
    static List<BaseWallSegment> WallInTheCastle()
    {
        MapCell start = Map.instance.startCell;
        for (int e = 0; e < start.cellPoints.Count; e++) GameStart.Wall("Wood wall", e, out _);
        Assert.True(GameStart.Until(() => start.m_aliveWalls.All(w => w.isBuild), 1500));
        return start.m_aliveWalls;
    }

    [Fact]
    public void ASiegeLadderIsPushedToAWallLeansOnItAndJoinsTheWallWalk()
    {
        GameStart.StartTown();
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
        GameStart.MainMenu(2);
        GameStart.NewGameFromMenu("Combat difficulty " + (int)CombatDifficulty.DIVINITY);
        GameStart.BuiltCastle();
        List<BaseWallSegment> walls = WallInTheCastle();

        Game.instance.NextPhase(true);
        Assert.True(GameStart.Until(() => Orcs().Any(o => o is SiegeLadder), 1500));
        // Up at the height of the walls' top (the ground around the castle is flat).
        float top = walls[0].position.y + walls[0].height;
        Assert.True(GameStart.Until(() => Orcs().Any(o => !(o is SiegeBase) && o.position.y > top - 0.5f), 3000));
        Assert.Empty(Engine.LoggedErrors);
    }

    // Archers right-clicked onto a built wall climb it, each takes a place on its top, and they shoot an orc below it.
    [Fact]
    public void ArchersSentOntoAWallTakeTheirPlacesThereAndShootAnOrcBelow()
    {
        GameStart.StartTown();
        List<BaseWallSegment> walls = GameStart.Wall("Wood wall", out _);
        int knights = GameStart.Soldiers().Count;
        GameStart.Select(GameStart.Built(GameStart.Place("Military", "Archery range", Map.instance.startCell)));
        ClickUi("Recruit/Ranged units/Archer");
        ClickUi("Recruit/Ranged units/Archer");
        Assert.True(GameStart.Until(() => GameStart.Soldiers().Count == knights + 2, 1500));
        List<Agent> archers = GameStart.Soldiers().Where(a => a.agentType == AgentType.ARCHER).ToList();
        BaseWallSegment wall = walls[walls.Count / 2];
        GameHost.Click("Army/Archers");
        GameStart.ClickInView(wall.position + Vector3.up * wall.height, 1);

        Assert.True(GameStart.Until(() => GameStart.OnTheirPlaces(archers), 1500));
        Assert.All(archers, a => Assert.Contains(a.onWallPosition.building, walls));
        List<AliveObject> hits = new List<AliveObject>();
        archers.ForEach(a => a.onDoDamage += (archer, target) => hits.Add(target));
        Vector3 outward = wall.position - Map.instance.startCell.massCenter;
        outward.y = 0f;
        Agent orc = EnemyManager.instance.CreateAgent(AgentType.AXEMAN, wall.position + outward.normalized * 10f);
        Assert.True(GameStart.Until(() => hits.Contains(orc), 600));
        Assert.True(GameStart.OnTheirPlaces(archers));
        Assert.Empty(Engine.LoggedErrors);
    }

    // A wood tower placed first opens its doors to the walls built beside it later. Archers on one of them, sent onto the
    // tower's top with its ground door shut, go in by a side door without leaving the walls' height, shoot an orc below
    // and go back onto the wall.
    [Fact]
    public void ArchersOnAWallGoIntoTheTowerBesideItAndBack()
    {
        GameStart.StartTown();
        GameHost.Click("Categories/Military");
        Tower tower = WoodTower();
        Assert.False(tower.groundDoor);
        List<GameObject> corners = Map.instance.startCell.cellPoints;
        int corner = corners.IndexOf(tower.mapPoint);
        List<BaseWallSegment> walls = GameStart.Wall("Wood wall", corner, out _);
        List<BaseWallSegment> otherWalls = GameStart.Wall("Wood wall", (corner + corners.Count - 1) % corners.Count, out _);
        Assert.True(tower.groundDoor);
        GameStart.Select(GameStart.Built(GameStart.Place("Military", "Archery range", Map.instance.startCell)));
        ClickUi("Recruit/Ranged units/Archer");
        ClickUi("Recruit/Ranged units/Archer");
        Assert.True(GameStart.Until(() => GameStart.Soldiers().Count(a => a.agentType == AgentType.ARCHER) == 2, 1500));
        List<Agent> archers = GameStart.Soldiers().Where(a => a.agentType == AgentType.ARCHER).ToList();
        BaseWallSegment wall = walls[walls.Count / 2];
        GameHost.Click("Army/Archers");
        GameStart.ClickInView(wall.position + Vector3.up * wall.height, 1);
        Assert.True(GameStart.Until(() => GameStart.OnTheirPlaces(archers), 1500));
        GameStart.Select(tower);
        GameHost.Click("Buttons/Ground door");
        Assert.False(tower.groundDoor);

        GameHost.Click("Army/Archers");
        GameStart.ClickInView(tower.position + Vector3.up * tower.height, 1);
        float lowest = float.MaxValue;
        Assert.True(GameStart.Until(() =>
        {
            lowest = Mathf.Min(lowest, archers.Min(a => a.position.y));
            return GameStart.OnTheirPlaces(archers) && archers.All(a => a.onWallPosition.building == tower);
        }, 1500));
        Assert.True(lowest > wall.position.y + wall.height - 0.5f, "an archer went down to " + lowest);
        List<AliveObject> hits = new List<AliveObject>();
        archers.ForEach(a => a.onDoDamage += (archer, target) => hits.Add(target));
        Vector3 away = tower.position - Map.instance.startCell.massCenter;
        Agent orc = EnemyManager.instance.CreateAgent(AgentType.AXEMAN, tower.position + new Vector3(away.x, 0f, away.z).normalized * 15f);
        Assert.True(GameStart.Until(() => hits.Contains(orc), 400));
        orc.TakeDamage(new DamageData(1e6f));

        GameHost.Click("Army/Archers");
        GameStart.ClickInView(wall.position + Vector3.up * wall.height, 1);
        Assert.True(GameStart.Until(() => GameStart.OnTheirPlaces(archers) && archers.All(a => a.onWallPosition.building.isWall), 1500));

        // From one wall onto the other through the tower, never below the walks.
        BaseWallSegment otherWall = otherWalls[otherWalls.Count / 2];
        GameHost.Click("Army/Archers");
        GameStart.ClickInView(otherWall.position + Vector3.up * otherWall.height, 1);
        lowest = float.MaxValue;
        Assert.True(GameStart.Until(() =>
        {
            lowest = Mathf.Min(lowest, archers.Min(a => a.position.y));
            return GameStart.OnTheirPlaces(archers) && archers.All(a => otherWalls.Contains(a.onWallPosition.building));
        }, 900));
        Assert.True(lowest > wall.position.y + wall.height - 0.5f, "an archer went down to " + lowest);
        Assert.Empty(Engine.LoggedErrors);
    }

    // A wood tower placed at the corner before the walls on its two edges (insta-build on), an archery range and three of
    // its archers, ordered onto the wall at the point and standing on their places there.
    static List<Agent> ArchersOnAWallBuiltAfterATower(string corner, string edge, string otherEdge, string onWall)
    {
        GameStart.StartTown();
        GameStart.DevFeatures();
        foreach (string command in ("click Debug menu;set Insta-build true;click Debug settings/Close;click Categories/Military;"
            + "click Military buildings/Wood tower;mouseworld " + corner + ";frames 2;button press 0;frames 10;click Military buildings/Wood wall;"
            + "mouseworld " + edge + ";frames 2;button press 0;frames 2;mouseworld " + otherEdge + ";frames 2;button press 0;frames 2;button press 1;"
            + "click Military buildings/Archery range;mouseworld 128 6 104;frames 2;button press 0;frames 100;mouseworld 128 9 104;frames 2;button press 0").Split(';'))
        {
            GameHost.Execute(command);
        }
        for (int i = 0; i < 3; i++) ClickUi("Recruit/Ranged units/Archer");
        Assert.True(GameStart.Until(() => GameStart.Soldiers().Count(a => a.agentType == AgentType.ARCHER) == 3, 1500));
        List<Agent> archers = GameStart.Soldiers().Where(a => a.agentType == AgentType.ARCHER).ToList();
        GameHost.Click("Army/Archers");
        GameHost.Execute("mouseworld " + onWall);
        GameHost.Execute("frames 2");
        GameHost.Execute("button press 1");
        Assert.True(GameStart.Until(() => GameStart.OnTheirPlaces(archers), 2500));
        return archers;
    }

    // Archers sent to open ground all stand there together, none still keeping a way along places (one that does steps
    // to and fro there).
    static void SentToOpenGroundAllStandThere(List<Agent> archers)
    {
        GameHost.Click("Army/Archers");
        GameHost.Execute("mouseworld 128 6 110");
        GameHost.Execute("frames 2");
        GameHost.Execute("button press 1");
        Assert.True(GameStart.Until(() => archers.All(a => a.surfaceType == SurfaceType.TERRAIN && !a.onWallPath.pathSet && Vector3.Distance(a.position, new Vector3(128f, 6f, 110f)) < 2f), 900),
            "archers at " + string.Join(" ", archers.Select(a => a.position)));
    }

    // A tower built before its walls (seed 8's south-east corner), upgraded to stone: archers on the east wall go up onto
    // its top without leaving the walls' height, then down to open ground. The click lands off the top's middle, so the
    // third is given the south wall's end place, beside the tower's door.
    [Fact]
    public void ArchersOnAWallBuiltAfterTheTowerGoOntoItsUpgradedTopAndDown()
    {
        List<Agent> archers = ArchersOnAWallBuiltAfterATower("139.74 6 97.38", "135.16 6 94.93", "135.87 6 116.02", "135.865 9 116.02");
        Tower tower = (Tower)Map.instance.GetBuildingsByType(BuildingType.TOWER_WOOD).Single();
        GameStart.ClickWorld(new Vector3(139.74f, 11.5f, 97.38f), 0, 2);
        GameHost.Click("Buttons/Upgrade");
        Assert.True(GameStart.Until(() => tower.type == BuildingType.TOWER_STONE && tower.isBuild, 300));
        GameHost.Click("Army/Archers");
        GameHost.Execute("mouseworld 139.74 13.05 97.38");
        GameHost.Execute("frames 2");
        GameHost.Execute("button press 1");
        float lowest = float.MaxValue;
        Assert.True(GameStart.Until(() =>
        {
            lowest = Mathf.Min(lowest, archers.Min(a => a.position.y));
            return GameStart.OnTheirPlaces(archers);
        }, 900));
        Assert.True(lowest > 8.5f, "an archer went down to " + lowest);
        SentToOpenGroundAllStandThere(archers);
        Assert.Empty(Engine.LoggedErrors);
    }

    // Archers on the north-east wall beside the tower on its corner, sent down to open ground, all stand there together:
    // the one on the top leads down the ground door's ladder and the formation waits for it on the ground at its foot.
    [Fact]
    public void ArchersOnAWallBesideATowerSentToOpenGroundAllComeDown()
    {
        List<Agent> archers = ArchersOnAWallBuiltAfterATower("131.99 6 134.66", "130.27 6 135.6", "135.87 6 116.02", "130.275 9 135.6");
        Assert.Contains(archers, a => a.onWallPosition.isOnTopOfTower);
        SentToOpenGroundAllStandThere(archers);
        Assert.Empty(Engine.LoggedErrors);
    }

    // Knights answer each order in turn, at their own pace: out of the town, back in, onto a wall and down again. The
    // first two points lie on nodes of the building helper grid, which a formation's lead search must not take for its own.
    [Fact]
    public void KnightsOrderedOutOfTheTownBackInOntoAWallAndDownAgainFollowEachOrder()
    {
        BaseBuilding castle = GameStart.StartTown();
        List<BaseWallSegment> walls = GameStart.Wall("Wood wall", out _);
        List<Agent> knights = GameStart.Soldiers();
        Func<Vector3, bool> at = p => knights.All(k => Vector3.Distance(k.position, p) < 3f && k.surfaceType == SurfaceType.TERRAIN);
        Vector3 outside = new Vector3(121f, 6f, 95f), inside = new Vector3(119f, 6f, 111f);
        Assert.False(Map.instance.startCell.IsPointInCell(outside, MapCell.CellAreaType.INSIDE_ROUNDED));
        foreach (Vector3 p in new[] { outside, inside })
        {
            GameHost.Click("Army/Knights");
            GameStart.ClickInView(p, 1);
            // Some 20 m at 3 m/s: about 130 frames out (a formation at 1 m/s takes over 300).
            Assert.True(GameStart.Until(() => at(p), 200), "knights at " + string.Join(" ", knights.Select(k => k.position)) + " not at " + p);
        }

        BaseWallSegment wall = walls[walls.Count / 2];
        GameHost.Click("Army/Knights");
        GameStart.ClickInView(wall.position + Vector3.up * wall.height, 1);
        Assert.True(GameStart.Until(() => GameStart.OnTheirPlaces(knights), 1500));
        Vector3 down = Vector3.Lerp(wall.position, castle.position, 0.4f);
        GameHost.Click("Army/Knights");
        GameStart.ClickInView(down, 1);
        Assert.True(GameStart.Until(() => at(down), 1000));
        Assert.Empty(Engine.LoggedErrors);
    }
}
