using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Pathfinding;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class ScratchSiege : IDisposable
{
    public void Dispose() { Engine.frameStep = 0.02f; }
    static string Sched(BaseAgent o) { var b = (BaseAIBehavior)typeof(BaseAgent).GetField("m_aiBehavior", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(o); return b != null && b.currentSchedule != null ? b.currentSchedule.id.ToString() : ""; }
    static string Conds(AliveObject ax) { return string.Join(",", ((System.Collections.Generic.Dictionary<Condition,bool>)typeof(AliveObject).GetField("m_conditions", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(ax)).Where(k => k.Value).Select(k => k.Key.name)); }
    static void Log(string s) { File.AppendAllText("/tmp/siege/log.txt", s + "\n"); }
    static void Mouse(Vector3 p) { GameHost.Execute(FormattableString.Invariant($"mouseworld {p.x} {p.y} {p.z}")); GameHost.Execute("frames 1"); }

    [Fact]
    public void Ladder() { Run(false); }
    [Fact]
    public void Wave() { Run(true); }
    void Run(bool wave)
    {
        File.WriteAllText("/tmp/siege/log.txt", "");
        GameStart.MainMenu();
        GameHost.Execute("click New game");
        GameHost.Execute("set New game settings/Combat difficulty " + (int)CombatDifficulty.DIVINITY);
        GameHost.Execute("set New game settings/Tutorial false");
        GameHost.Execute("click Start");
        GameHost.Execute("frames 30");
        Engine.frameStep = 0.05f;
        GameHost.Execute("click Castle");
        Mouse(Map.instance.startCell != null ? Map.instance.startCell.massCenter : Vector3.zero);
        MapCell centre = (MapCell)typeof(Map).GetField("m_centerCell", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Map.instance);
        Mouse(centre.massCenter);
        GameHost.Execute("button press 0"); GameHost.Execute("frames 1");
        BaseBuilding castle = Map.instance.GetMainTarget();
        for (int i = 0; i < 600 && !castle.isBuild; i += 10) GameHost.Execute("frames 10");
        typeof(ResourceManager).GetField("m_wood", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(ResourceManager.instance, 5000f);
        MapCell start = Map.instance.startCell;
        var points = start.cellPoints;
        Log("castle " + castle.position + " start " + start.massCenter + " edges " + points.Count);
        for (int e = 0; e < points.Count; e++)
        {
            try { GameHost.Find("Wood wall"); } catch (ArgumentException) { GameHost.Click("Categories/Military"); }
            GameHost.Click("Wood wall");
            Vector3 mid = Vector3.Lerp(points[e].transform.position, points[(e + 1) % points.Count].transform.position, 0.5f);
            Mouse(mid);
            GameHost.Execute("frames 2");
            GameHost.Execute("button press 0");
            GameHost.Execute("button press 1");
            GameHost.Execute("frames 2");
            Log("edge " + e + " mid " + mid + " walls " + start.m_aliveWalls.Count(w => w.edgeId == e));
        }
        int fw = 0; for (; fw < 6000 && !start.m_aliveWalls.All(w => w.isBuild); fw += 20) GameHost.Execute("frames 20");
        Log("walls built after " + fw);
        foreach (var w in start.m_aliveWalls) Log(w.name + " " + w.position + " pos " + w.onWallPositionsList.Count + " built " + w.isBuild);
        Log("wood " + ResourceManager.instance.wood + " errors " + string.Join("|", Engine.LoggedErrors));
        if (wave) { Game.instance.NextPhase(true); for (int i = 0; i < 600 && !EnemyManager.instance.allArmiesSpawned; i += 10) { GameHost.Execute("frames 10"); Log("w" + i + " orcs " + Game.instance.GetAllEnemies().Count + " " + string.Join(",", Game.instance.GetAllEnemies().Select(o => o.agentType).Distinct()) + " errs " + string.Join("|", Engine.LoggedErrors).Substring(0, Math.Min(600, string.Join("|", Engine.LoggedErrors).Length))); }
            Log("wave danger " + EnemyManager.instance.waveDanger + " hidden ladder " + EnemyManager.instance.hidenSiegeLadderAgent.HaveCondition(Conditions.HAVE_ENEMY_BUILDING) + " tower " + EnemyManager.instance.hidenSiegeTowerAgent.HaveCondition(Conditions.HAVE_ENEMY_BUILDING) + " start cell " + EnemyManager.instance.startCell.massCenter + " hidden enemies " + EnemyManager.instance.hidenSiegeLadderAgent.enemy + " / " + EnemyManager.instance.hidenSiegeTowerAgent.enemy + " at " + EnemyManager.instance.hidenSiegeLadderAgent.position + " conds " + Conds(EnemyManager.instance.hidenSiegeLadderAgent)); }
        else {
        EnemyArmyData army = ScriptableObject.CreateInstance<EnemyArmyData>();
        army.AddLine(AgentType.LADDER, AgentType.AXEMAN, 60, 1f);
        EnemyManager.instance.SpawnEnemies(army); }
        for (int f = 0; f < 2400; f += 50)
        {
            GameHost.Execute("frames 50");
            var orcs = Game.instance.GetAllEnemies();
            if (f == 100 && wave && orcs.Count > 0) Log("orc conds " + Conds(orcs[0]) + " enemy " + orcs[0].enemy);
            if (f > 300 && !wave) { var kn = Game.instance.agents.First(a => a.faction == Factions.PLAYER && !(a is WorkerAgent)); Log("knight " + kn.position + " hp " + kn.health); }
            Log(f + ": " + string.Join(" ", orcs.Select(o => o.agentType + "@" + o.position.ToString("F1") + ":" + Sched(o) + (o.enemy ? ">" + o.enemy.name : "") + (o.HaveCondition(Conditions.SIEGE_STAND_NEAR_WALL) ? "[NW]" : "") + (o.HaveCondition(Conditions.SIEGE_GRAPH_UPDATED) ? "[GU]" : "") + (o.onWallPosition ? "[ONWALL]" : "") + (o.enemy is Agent ? "E" : ""))));
            if (f == 300 && !wave) { var ax = orcs.First(o => o.agentType == AgentType.AXEMAN); Log("conds " + string.Join(",", ((System.Collections.Generic.Dictionary<Condition,bool>)typeof(AliveObject).GetField("m_conditions", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(ax)).Where(k => k.Value).Select(k => k.Key.name)));
              var top = new Vector3(131.28f, 9f, 120.59f); var nn = AstarPath.active.GetNearest(top, NNConstraint.None); Log("nearest to wall top " + (nn.node != null ? ((Vector3)nn.node.position).ToString() : "none"));
              var ax0 = orcs.First(o => o.agentType == AgentType.AXEMAN); Log("path possible " + PathUtilities.IsPathPossible(AstarPath.active.GetNearest(ax0.position, NNConstraint.None).node, nn.node));
              var knight = Game.instance.agents.First(a => a.faction == Factions.PLAYER && !(a is WorkerAgent)); knight.transform.position = (Vector3)nn.node.position; knight.GetComponent<NavAI>().Teleport((Vector3)nn.node.position, true, true); Log("knight put at " + knight.position);
              foreach (var l in orcs.Where(o => o is SiegeLadderBase).Select(o => o.GetComponentInChildren<NodeLinkSiegeLadder>(true))) { var fa = typeof(NodeLink2).GetField("m_start", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic); var fb = typeof(NodeLink2).GetField("m_end", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic); var na = (GraphNode)fa.GetValue(l); var nb = (GraphNode)fb.GetValue(l); Func<GraphNode,string> d = n => n == null ? "null" : ((Vector3)n.position) + " g" + typeof(GraphNode).GetField("m_graph", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(n) + " a" + n.Area; Log("link nodes " + d(na) + " / " + d(nb) + " axe main " + d(ax0.mainGraphNode) + " top " + d(nn.node)); }
              foreach (var l in orcs.Where(o => o is SiegeLadderBase).Select(o => o.GetComponentInChildren<NodeLinkSiegeLadder>(true))) Log("link " + l.transform.position + " -> " + l.end.position + " enabled " + l.enabled); }
            if (f == 250 || f == 200) foreach (var w in start.m_aliveWalls) Log(w.name + " " + w.position + " pos " + w.onWallPositionsList.Count);
            if (Engine.LoggedErrors.Count > 0) { Log("ERR " + string.Join("|", Engine.LoggedErrors)); break; }
        }
    }
}
