using Host;

// Starts the program as a player does: into the main menu, then a new game on a generated map.
public static class GameStart
{
    public static string MainMenu(int seed = 1)
    {
        string data = TestWorld.Fresh(seed);
        GameHost.Start(data, seed, null);
        GameHost.Execute("frames 5");
        return data;
    }

    public static string NewGame(bool tutorial = false, int seed = 1)
    {
        string data = MainMenu(seed);
        GameHost.Execute("click New game");
        GameHost.Execute("set New game settings/Tutorial " + tutorial);
        GameHost.Execute("click Start");
        GameHost.Execute("frames 30");
        return data;
    }
}
