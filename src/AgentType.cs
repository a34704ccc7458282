/// <summary>
/// Kinds of agent: soldiers, workers, siege machines and neutral wolves.
/// </summary>
public enum AgentType
{
	KNIGHT,
	KNIGHT_SHIELD,
	ARCHER,
	SPEARMAN,
	AXEMAN_SHIELD,
	ENEMY_ARCHER,
	TROLL,
	AXEMAN,
	KNIGTS2H,
	WORKER,
	RAM,
	CATAPULT,
	SIEGE_TOWER,
	LADDER,
	ENEMY_KNIGHT2H,
	ANCIENT_ARCHER,
	NEUTRAL_WOLF,
	NEUTRAL_WOLF_BOSS
}
