/// <summary>
/// Named only by "using static" (ResourceManager.cs, WildAnimalSpawner.cs); they hold nothing.
/// </summary>
public static class WorkerTask
{
}

public static class BuildingIndicator
{
}
