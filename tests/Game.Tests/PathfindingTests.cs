using System.Collections.Generic;
using System.Reflection;
using Pathfinding;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class PathfindingTests
{
    // A 20x20 grid of 1-unit cells over x,z in 0..20, on a "floor" ground at y 0; graph 3 is the
    // terrain graph NavAI reads, graphs 1 and 2 the game's point graphs.
    static void Grid()
    {
        GameObject ground = new GameObject("ground");
        ground.layer = LayerMask.NameToLayer("floor");
        ground.transform.position = new Vector3(10f, -0.5f, 10f);
        ground.AddComponent<BoxCollider>().size = new Vector3(20f, 1f, 20f);

        AstarPath astar = new GameObject("AstarPath").AddComponent<AstarPath>();
        System.Type[] types = { typeof(GridGraph), typeof(PointGraph), typeof(PointGraph), typeof(GridGraph) };
        foreach (System.Type type in types)
        {
            GridGraph grid = astar.data.AddGraph(type) as GridGraph;
            if (grid == null)
            {
                continue;
            }
            grid.center = new Vector3(10f, 0f, 10f);
            grid.SetDimensions(20, 20, 1f);
            grid.collision.heightMask = LayerMask.GetMask("floor");
            grid.collision.mask = LayerMask.GetMask("graph_obstacle");
        }
    }

    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }

    static GameObject Obstacle(string name, Vector3 center, Vector3 size)
    {
        GameObject go = new GameObject(name);
        go.layer = LayerMask.NameToLayer("graph_obstacle");
        go.transform.position = center;
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    [Fact]
    public void AgentWalksAroundABlockToItsDestination()
    {
        TestWorld.Fresh();
        Grid();
        Obstacle("block", new Vector3(10f, 1f, 10f), new Vector3(2f, 2f, 14f));
        Bounds block = new Bounds(new Vector3(10f, 1f, 10f), new Vector3(2f, 4f, 14f));

        GameObject agent = new GameObject("agent");
        agent.transform.position = new Vector3(3f, 0f, 10f);
        agent.AddComponent<Seeker>();
        NavAI navAI = agent.AddComponent<NavAI>();
        // As BaseAgent.OnEnable sets it up; speed as an agent prefab would.
        navAI.useAutoRepath = false;
        navAI.pickNextWaypointDist = 0.15f;
        navAI.maxSpeed = 5f;
        Engine.Step(1);

        // BaseAgent.SetTargetPos(pos, searchNow: true).
        Vector3 target = new Vector3(17f, 0f, 10f);
        navAI.destination = target;
        navAI.SearchPath();

        List<Vector3> track = new List<Vector3>();
        for (int i = 0; i < 400 && Vector3.Distance(agent.transform.position, target) > 0.3f; i++)
        {
            Engine.Step(1);
            track.Add(agent.transform.position);
        }

        Assert.Empty(Engine.LoggedErrors);
        Assert.True(Vector3.Distance(agent.transform.position, target) <= 0.3f, "agent stopped at " + agent.transform.position);
        Assert.DoesNotContain(track, p => block.Contains(p));
    }

    [Fact]
    public void AWallUpdatedIntoTheGraphCutsThePathBetweenItsSides()
    {
        TestWorld.Fresh();
        Grid();
        GameObject hillMapCam = new GameObject("TerrainHillMapCam");
        hillMapCam.AddComponent<Camera>();
        // No terrain in this scene to size the hill map to.
        Set(hillMapCam.AddComponent<TerrainHillMapCam>(), "m_updateSizeToTerrain", false);
        Engine.Step(1);

        WithGraphNodeNoMono south = new WithGraphNodeNoMono { position = new Vector3(5f, 0f, 3f) };
        WithGraphNodeNoMono north = new WithGraphNodeNoMono { position = new Vector3(15f, 0f, 17f) };
        Assert.True(PathUtilities.IsPathPossible(south.unitsGraphNode, north.unitsGraphNode));

        // A wall across the map, placed as BaseBuilding.UpdateGraph does it.
        GameObject wall = Obstacle("wall", new Vector3(10f, 1f, 10f), new Vector3(22f, 2f, 2f));
        GraphUpdater updater = wall.AddComponent<GraphUpdater>();
        updater.UpdateGraph(new Vector3(10f, 0f, 10f), new Vector3(22f, 4f, 4f));
        Engine.Step(5);

        Assert.Empty(Engine.LoggedErrors);
        Assert.True(updater.updateCompleted);
        Assert.False(PathUtilities.IsPathPossible(south.unitsGraphNode, north.unitsGraphNode));
    }
}
