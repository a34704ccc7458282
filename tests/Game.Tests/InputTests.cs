using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Input as the engine gives it, played through the scene: typed characters, the mouse wheel, hover, errors of
// handlers, toggle groups and the display's modes.
public class InputTests
{
    [Fact]
    public void TheCheatTypedAsKeysAddsGoldWoodAndStone()
    {
        GameStart.NewGame();
        ResourceManager rm = ResourceManager.instance;
        float[] before = { rm.gold, rm.wood, rm.stone };
        foreach (char c in "greedisgood") GameHost.Execute("key press " + c);
        GameHost.Execute("frames 1");

        Assert.Equal(new[] { before[0] + 1000f, before[1] + 1000f, before[2] + 1000f }, new[] { rm.gold, rm.wood, rm.stone });
        Assert.Empty(Engine.LoggedErrors);
    }
}
