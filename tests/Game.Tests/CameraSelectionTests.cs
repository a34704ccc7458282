/*
 * Plays the game through GameHost text commands for the pointer, keys, mouse buttons, wheel and
 * frame steps, then checks the camera transform, the SelectionManager's agents, the on-screen
 * panel texts and agent positions. The helpers turn world positions into screen pixels through the
 * main camera, so clicks and drags land on units wherever the view stands. Each test starts its
 * own game before giving input and steps frames after it, since the scene reacts only while frames
 * run. Every test ends by requiring Engine.LoggedErrors to be empty, so an error logged during any
 * played frame fails it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Camera control, selection and its panels, unit groups, and orders, played through the scene.
public class CameraSelectionTests
{
    /// <summary>
    /// Formats with the invariant culture, so the mouse command always gets '.' as its decimal
    /// separator whatever the current culture is.
    /// </summary>
    static string F(float v) { return v.ToString(CultureInfo.InvariantCulture); }

    /// <summary>
    /// Only moves the pointer, in screen pixels; no frame is stepped here, so the scene sees the
    /// move on the next frames command.
    /// </summary>
    static void Mouse(Vector2 p) { GameHost.Execute("mouse " + F(p.x) + " " + F(p.y)); }

    // The selection box dragged with the left button around the agents.
    static void BoxAround(List<Agent> agents)
    {
        // Casting the screen point to Vector2 drops its depth, leaving the pixel x and y of each
        // agent.
        Vector2[] points = agents.Select(a => (Vector2)Camera.main.WorldToScreenPoint(a.position)).ToArray();
        // The drag starts 20 pixels left of and below the outermost agents and ends 20 past the
        // other side, so every agent lies inside. Agents at (100,200) and (150,180) give a box
        // from (80,160) to (170,220).
        Mouse(new Vector2(points.Min(p => p.x) - 20f, points.Min(p => p.y) - 20f));
        GameHost.Execute("button down 0");
        // One frame with the button held at the first corner, so the press is registered there
        // before the pointer moves.
        GameHost.Execute("frames 1");
        Mouse(new Vector2(points.Max(p => p.x) + 20f, points.Max(p => p.y) + 20f));
        // Two frames with the pointer at the far corner before the release, so the box reaches its
        // full size.
        GameHost.Execute("frames 2");
        GameHost.Execute("button up 0");
        GameHost.Execute("frames 1");
    }

    /// <summary>
    /// Smallest distance between any two distinct agents, found by comparing every ordered pair, so
    /// n agents give n(n-1) distances. With fewer than two agents the sequence is empty and Min
    /// throws.
    /// </summary>
    static float ClosestPair(List<Agent> agents)
    {
        return agents.SelectMany(a => agents.Where(b => b != a).Select(b => Vector3.Distance(a.position, b.position))).Min();
    }

    [Fact]
    public void CameraPansWithArrowsAndScreenEdgeZoomsWithTheWheelTurnsWithTheMiddleMouseAndStaysOnTheMap()
    {
        GameStart.NewGame();
        Transform holder = CameraHolder.instance.transform;
        Vector3 start = holder.position;

        // Holding UpArrow for 10 frames must move the holder more than 3 units along z.
        GameHost.Execute("key down UpArrow");
        GameHost.Execute("frames 10");
        GameHost.Execute("key up UpArrow");
        Assert.True(holder.position.z - start.z > 3f, "arrow " + holder.position);

        // x 1919 is the rightmost pixel of a 1920-wide screen, which must pan the holder along x;
        // the pointer is then put back at the centre so the edge pan stops.
        Mouse(new Vector2(1919f, 540f));
        GameHost.Execute("frames 10");
        Assert.True(holder.position.x - start.x > 3f, "edge " + holder.position);
        Mouse(new Vector2(960f, 540f));

        // A long turn of the wheel zooms in down to the lowest height, 10, and back out up to the highest, 30.
        GameHost.Execute("scroll 1000");
        // Sixty frames let the zoom settle on its lower bound before the height is read.
        GameHost.Execute("frames 60");
        Assert.InRange(Camera.main.transform.localPosition.y, 10f, 11f);
        GameHost.Execute("scroll -1000");
        // Until polls the condition with 300 as its bound; a false result means the camera never
        // got back above 29.
        Assert.True(GameStart.Until(() => Camera.main.transform.localPosition.y > 29f, 300));
        Assert.InRange(Camera.main.transform.localPosition.y, 29f, 30f);

        // Dragging the middle button 100 pixels right turns the view 20 degrees.
        GameHost.Execute("button down 2");
        GameHost.Execute("frames 1");
        // 1060 is 100 pixels right of the 960 centre where the pointer was left.
        Mouse(new Vector2(1060f, 540f));
        GameHost.Execute("frames 30");
        GameHost.Execute("button up 2");
        GameHost.Execute("frames 1");
        Assert.InRange(holder.eulerAngles.y, 19f, 21f);

        // A notification's fly-to aimed past the map's corner stops on the map's edge.
        CameraHolder.instance.GoTo(new Vector3(-20f, 0f, 260f), 100f);
        GameHost.Execute("frames 120");
        // Exact equality: the clamp must land on the bounds themselves, x 0 and z 240, not merely
        // near them.
        Assert.Equal(0f, holder.position.x);
        Assert.Equal(240f, holder.position.z);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void ClickingAUnitOrTheCastleDoubleClickingOrDraggingABoxShowsTheMatchingPanel()
    {
        // An earlier game of this session lost: the fallen castle locks the input for the adviser's closing text,
        // which leads back to the main menu.
        GameStart.NewGame();
        // Damage equal to the castle's full health makes it fall at once.
        BaseBuilding lost = GameStart.PlaceCastle();
        lost.TakeDamage(new DamageData(lost.maxHealth));
        GameHost.Execute("frames 2");
        Assert.True(SelectionManager.disabledInput);
        GameHost.Click("Tutorial/Dialogue/Next");
        GameHost.Execute("frames 5");
        // The next game is begun from the menu, and the clicks below only select if the lock from
        // the lost game is gone.
        GameStart.NewGameFromMenu();
        GameStart.BuiltCastle();
        List<Agent> knights = GameStart.Soldiers();

        // The click aims one unit above the knight's position, at its body rather than the ground
        // at its feet.
        GameStart.ClickWorld(knights[0].position + Vector3.up, 0);
        Assert.Same(knights[0], SelectionManager.instance.agents.Single());
        Assert.True(GameStart.OnScreen("Unit info/Health: 150/150"));
        // A second click within a second selects every soldier of that type on screen.
        GameStart.ClickWorld(knights[0].position + Vector3.up, 0);
        // Five is the number of starting soldiers in view.
        Assert.Equal(5, SelectionManager.instance.agents.Count);

        // Clicking the castle empties the unit selection and swaps the unit panel for the building
        // panel, as the next checks show.
        GameStart.ClickWorld(Castle.instance.position + Vector3.up * 2f, 0);
        Assert.Empty(SelectionManager.instance.agents);
        Assert.True(GameStart.OnScreen("Building info/Menus/Health/Value: 3000/3000"));
        Assert.Null(GameStart.Screen("Unit info/Health"));

        // The box replaces the building selection with all five knights, and the group panel lists
        // them as one type with count 5.
        BoxAround(knights);
        Assert.Equal(5, SelectionManager.instance.agents.Count);
        Assert.True(GameStart.OnScreen("Units info/List/Units item(Clone)/Count: 5"));
        Assert.Null(GameStart.Screen("Building info/Name"));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void TheArmyButtonSelectsAllSoldiersCtrlDigitStoresThemAndTheFreeWorkersButtonPicksAnIdleWorker()
    {
        GameStart.StartTown();
        List<Agent> knights = GameStart.Soldiers();

        GameHost.Execute("click Whole army");
        // Both sides are sorted by id, so only membership is compared, not the order of selection.
        Assert.Equal(knights.OrderBy(k => k.id), SelectionManager.instance.agents.OrderBy(k => k.id));
        // Ctrl held while 1 is pressed stores the current selection, the whole army, under that
        // digit.
        GameHost.Execute("key down LeftControl");
        GameHost.Execute("key press Alpha1");
        GameHost.Execute("key up LeftControl");

        GameHost.Execute("click Free workers");
        // The button's count must equal the worker manager's free workers at this moment.
        int free = WorkerManager.instance.GetFreeWorkers().Count;
        Assert.True(free > 0);
        Assert.True(GameStart.OnScreen("Free workers/Count: " + free));
        // The picked worker is not in the agents list, yet the unit panel shows a worker's 50/50
        // health.
        Assert.Empty(SelectionManager.instance.agents);
        Assert.True(GameStart.OnScreen("Unit info/Health: 50/50"));
        // Ctrl+1 with no soldier selected keeps the stored squad.
        GameHost.Execute("key down LeftControl");
        GameHost.Execute("key press Alpha1");
        GameHost.Execute("key up LeftControl");

        // Pressing 1 alone recalls the five soldiers stored before the worker was picked.
        GameHost.Execute("key press Alpha1");
        Assert.Equal(5, SelectionManager.instance.agents.Count);
        Assert.True(GameStart.OnScreen("Units info/List/Units item(Clone)/Count: 5"));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void RightClickWalksTheSquadToAPointInFormationGivesItSlotsOnAWallAndSendsItAtAWolf()
    {
        GameStart.StartTown();
        List<Agent> knights = GameStart.Soldiers();
        BoxAround(knights);
        // The target lies (10, 0, -8) from the first knight, about 12.8 units away.
        Vector3 target = knights[0].position + new Vector3(10f, 0f, -8f);

        GameStart.ClickWorld(target, 1);
        // Steps up to 80 rounds of 10 frames, stopping early once every knight is within 2 units
        // of the target and no two stand closer than 0.3.
        for (int i = 0; i < 80 && (knights.Any(k => Vector3.Distance(k.position, target) > 2f) || ClosestPair(knights) < 0.3f); i++) GameHost.Execute("frames 10");
        Assert.All(knights, k => Assert.True(Vector3.Distance(k.position, target) <= 2f, "knight at " + k.position));
        // A least spacing of 0.3 shows the squad spread into a formation rather than stacked on
        // the target.
        Assert.True(ClosestPair(knights) >= 0.3f, "knights stacked at " + knights[0].position);

        // On a wall each soldier is given a slot of its own on the wall's top.
        List<BaseWallSegment> walls = GameStart.Wall("Wood wall", out _);
        BoxAround(knights);
        // Right-clicking two units above the middle segment orders the box-selected squad onto the
        // wall.
        GameStart.ClickWorld(walls[walls.Count / 2].position + Vector3.up * 2f, 1);
        List<CharacterWallPosition> slots = knights.Select(k => k.finalTargetWallPosition).ToList();
        Assert.All(slots, p => Assert.Contains(p.building, walls));
        // As many distinct slots as knights means no two share one.
        Assert.Equal(knights.Count, slots.Distinct().Count());

        // The neutral nearest the earlier target is taken as the wolf.
        Neutral wolf = Game.instance.neutrals.OrderBy(n => Vector3.Distance(n.position, target)).First();
        // The camera moves to the wolf first so the click on it falls on screen.
        GameStart.CameraTo(wolf.position);
        GameStart.ClickWorld(wolf.position + Vector3.up * 0.5f, 1);
        // Measured before any frame runs, so the check after 100 frames shows the first knight
        // closed in by more than 2 units.
        float before = Vector3.Distance(knights[0].position, wolf.position);
        GameHost.Execute("frames 100");
        Assert.All(knights, k => Assert.True(k.HaveCondition(Conditions.ATTACK_ENEMY_FROM_USER_PICK)));
        Assert.True(Vector3.Distance(knights[0].position, wolf.position) < before - 2f);
        Assert.Empty(Engine.LoggedErrors);
    }

    // One knight clicked, then a right click on the ground: it searches its own path and walks there.
    [Fact]
    public void ASingleKnightOrderedToMoveWalksToThePoint()
    {
        GameStart.StartTown();
        List<Agent> knights = GameStart.Soldiers();
        // Three hundred frames let the town settle before the knight is clicked.
        GameHost.Execute("frames 300");
        GameStart.ClickWorld(knights[0].position + Vector3.up, 0);
        Agent knight = SelectionManager.instance.agents.Single();
        // The target lies (12, 0, -10) from the knight, about 15.6 units away.
        Vector3 target = knight.position + new Vector3(12f, 0f, -10f);

        GameStart.ClickWorld(target, 1);
        // Steps up to 60 rounds of 10 frames, stopping once the knight is within 1.5 units of the
        // target.
        for (int i = 0; i < 60 && Vector3.Distance(knight.position, target) > 1.5f; i++) GameHost.Execute("frames 10");
        Assert.True(Vector3.Distance(knight.position, target) <= 1.5f, "knight at " + knight.position);
        Assert.Empty(Engine.LoggedErrors);
    }
}
