using System.Linq;
using Xunit;

// The cells of a new game's map as its Voronoi cuts them.
public class VoronoiTests
{
    // Every corner knows the cells it touches, and two cells side by side share the two corners at the ends of
    // their edge.
    [Fact]
    public void TheMapsCellsShareTheirCornersWithTheCellsTheyTouch()
    {
        GameStart.NewGame();

        Assert.All(Map.instance.cells, c => Assert.All(c.mapPoints, p => Assert.Contains(c, p.cells)));
        Assert.All(Map.instance.cells, c => Assert.All(c.edgeNeighbors.Cast<MapCell>(), n => Assert.Equal(2, c.mapPoints.Count(p => n.mapPoints.Contains(p)))));
    }
}
