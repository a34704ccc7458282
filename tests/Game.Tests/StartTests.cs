/*
 * Starts in the main menu, then a new game, and checks the map, the day timer and the stats bar.
 */
using System.Linq;
using Host;
using UnityEngine.StandIn;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheGameStartsInTheMainMenuThenANewGameGeneratesAMapWithTimerAndStats()
    {
        GameStart.MainMenu();
        Assert.True(Game.IN_MAIN_MENU);
        Assert.Contains(GameHost.ScreenTexts(), t => t.EndsWith("New game/Label: New game"));

        GameStart.NewGame();

        Assert.False(Game.IN_MAIN_MENU);
        Assert.True(Map.instance.cells.Count > 100);
        // Every generated cell must have at least one neighbor.
        Assert.All(Map.instance.cells, c => Assert.NotEmpty(c.neighbors));
        string[] screen = GameHost.ScreenTexts().ToArray();
        Assert.Contains(screen, t => t.Contains("Day night/Time: 5:"));
        Assert.Contains(screen, t => t.Contains("Stats/Wood/Value"));
        Assert.Empty(Engine.LoggedErrors);
    }
}
