using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The panels' controls, played through the scene: tooltips, the building and unit panels' buttons, notifications and
// the day/night panel.
public class PanelTests
{
    // A new game with the developer features turned on in the settings and the castle placed on the centre cell.
    static Castle NewGameWithCastle()
    {
        GameStart.NewGame();
        GameStart.DevFeatures();
        return (Castle)GameStart.PlaceCastle();
    }

    [Fact]
    public void HoveringABuildButtonShowsItsNameAndPriceAndHoveringAStatShowsItsBreakdown()
    {
        NewGameWithCastle();
        GameHost.Execute("click Categories/General");
        GameHost.Execute("hover General buildings/House");
        Assert.EndsWith("Name: House", GameStart.Screen("Info window/Building button info(Clone)/Name"));
        Assert.EndsWith("ic_wood> 30", GameStart.Screen("Info window/Building button info(Clone)/Price/Value"));

        GameHost.Execute("hover Stats/Gold");
        Assert.EndsWith(": 500/500", GameStart.Screen("Info window/Gold info(Clone)/Rows/Stock/Value/Text"));
        Assert.DoesNotContain(GameHost.ScreenTexts(), t => t.Contains("Building button info"));
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void DevFinishBuildsTheCastleDevDamageHurtsAKnightAndItsNotificationFliesTheCameraToHim()
    {
        Castle castle = NewGameWithCastle();
        GameStart.ClickWorld(castle.position + Vector3.up * 2f);
        GameHost.Execute("click Construction/Dev/Finish");
        Assert.True(castle.isBuild);

        Agent knight = Game.instance.agents.First(a => a.agentType == AgentType.KNIGHT);
        GameStart.ClickWorld(knight.position + Vector3.up);
        GameHost.Execute("click Unit info/Dev/Damage");
        Assert.EndsWith(": 130/150", GameStart.Screen("Unit info/Health"));

        // The camera is moved off, then the notification of the attack brings it back over the knight.
        GameHost.Execute("key down UpArrow");
        GameHost.Execute("frames 30");
        GameHost.Execute("key up UpArrow");
        Transform holder = CameraHolder.instance.transform;
        Assert.True(Vector3.Distance(holder.position, knight.position) > 10f);
        GameHost.Execute("click Notifications/" + NotificationType.UNIT_ATTACKED + "(Clone)");
        GameHost.Execute("frames 60");
        Assert.True(new Vector2(holder.position.x - knight.position.x, holder.position.z - knight.position.z).magnitude < 3f);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void ByDayTheAttackArrowAndTheGoToAttackButtonShowAndTheButtonFliesTheCameraThere()
    {
        NewGameWithCastle();
        // The day clip shows them on each round once the castle has given the enemies a start cell.
        for (int i = 0; i < 30 && !AttackArrow.instance.gameObject.activeSelf; i++) GameHost.Execute("frames 10");
        Assert.True(AttackArrow.instance.gameObject.activeSelf);
        GameHost.Execute("click Attack warning/Go to attack");
        GameHost.Execute("frames 60");
        Vector3 cell = EnemyManager.instance.startCell.position;
        Assert.Equal(new Vector2(cell.x, cell.z), new Vector2(CameraHolder.instance.transform.position.x, CameraHolder.instance.transform.position.z));
        Assert.Empty(Engine.LoggedErrors);
    }
}
