using System;
using System.IO;
using UnityEngine.StandIn;

// A fresh engine world for one test: its own temporary data folder and a fixed seed.
public static class TestWorld
{
    public static string Fresh(int seed = 1)
    {
        Engine.Reset();
        string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        Engine.SetDataPath(data);
        Engine.SetSeed(seed);
        Engine.SetScreenSize(1920, 1080);
        return data;
    }
}
