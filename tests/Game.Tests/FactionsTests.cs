using Xunit;

public class FactionsTests
{
    [Fact]
    public void PlayerOrcsAndNeutralsAreEnemiesOfEachOtherButNotOfThemselves()
    {
        FactionsHepler.Init();

        Assert.True(FactionsHepler.IsEnemy(Factions.PLAYER, Factions.ORCS));
        Assert.True(FactionsHepler.IsEnemy(Factions.NEUTRALS, Factions.PLAYER));
        Assert.True(FactionsHepler.IsEnemy(Factions.ORCS, Factions.NEUTRALS));
        Assert.False(FactionsHepler.IsEnemy(Factions.PLAYER, Factions.PLAYER));
        Assert.False(FactionsHepler.IsEnemy(Factions.ORCS, Factions.ORCS));
    }
}
