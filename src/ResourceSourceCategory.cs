/// <summary>
/// Categories of resource flow, with GENERAL first, then military spending and worker eating.
/// </summary>
public enum ResourceSourceCategory {
    GENERAL,
    MILITARY_TROOPS_SPENDING,
    MILITARY_SIEGE_SPENDING,
    WORKERS_EATING,
}
