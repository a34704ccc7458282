/*
 * Exercises three developer tools through their UI and reads the scene back: the number of enemies
 * spawned, an active ragdoll among the scene's objects and the enabled flags of the camera's image
 * effects. DevFeatures is switched on before the enemy and camera panels are used; the ragdoll key
 * is pressed without it.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using UnityStandardAssets.ImageEffects;
using Xunit;

// The developer tools: the create-enemy panel, the test ragdoll on Insert and the camera panel's effect toggles.
public class DevToolsTests
{
    [Fact]
    public void TheCreateEnemyPanelSpawnsTheChosenCountsAroundTheCastle()
    {
        GameStart.NewGame();
        GameStart.DevFeatures();
        GameStart.BuiltCastle();

        GameHost.Execute("click Create enemy/Enemies");
        // Four axemen plus one troll make the five enemies counted below.
        GameHost.Execute("set Random/Axeman/Count 4");
        GameHost.Execute("set Random/Troll/Count 1");
        GameHost.Execute("set Window/Spawn distance 0.3");
        GameHost.Execute("click Window/Create");
        // Five frames let the spawned enemies come into play before they are counted.
        GameHost.Execute("frames 5");
        Assert.Equal(5, Game.instance.GetEnemiesCount());
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void InsertDropsTheTestRagdoll()
    {
        GameStart.NewGame();
        GameHost.Execute("key press Insert");
        GameHost.Execute("frames 2");
        // Passes if any object active in the hierarchy carries a Ragdoll.
        Assert.Contains(Engine.SceneObjects(), g => g.activeInHierarchy && g.GetComponent<Ragdoll>() != null);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void TheCameraPanelTogglesSwitchTheCameraEffects()
    {
        GameStart.NewGame();
        GameStart.DevFeatures();
        GameObject cam = Camera.main.gameObject;
        GameHost.Execute("click Camera menu");
        // One click on each of these four turns its effect off, so all four start enabled.
        GameHost.Execute("click Camera settings/SSAO");
        GameHost.Execute("click Camera settings/Bloom");
        GameHost.Execute("click Camera settings/Outline");
        GameHost.Execute("click Camera settings/Antialiasing");
        Assert.False(cam.GetComponent<ScreenSpaceAmbientOcclusion>().enabled);
        Assert.False(cam.GetComponent<Bloom>().enabled);
        Assert.False(cam.GetComponent<SingleMaterialImageEffect>().enabled);
        Assert.False(cam.GetComponent<Antialiasing>().enabled);
        // Scanner starts off, so its click turns it on.
        GameHost.Execute("click Camera settings/Scanner");
        Assert.True(cam.GetComponent<MyScannerEffect>().enabled);
        // A second SSAO click turns it back on, showing each button toggles.
        GameHost.Execute("click Camera settings/SSAO");
        Assert.True(cam.GetComponent<ScreenSpaceAmbientOcclusion>().enabled);
        Assert.Empty(Engine.LoggedErrors);
    }
}
