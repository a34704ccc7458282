/// <summary>
/// Pairs an Agent reference with a float distance value.
/// </summary>
public struct ReachableAgentStruct {
    public Agent agent;
    public float distance;
}
