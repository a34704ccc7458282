/// <summary>
/// Lower-case prototype names for units, workers and animals, with values counting from archer = 0
/// in declared order. Several workers have extra variants, such as emptyhand or with_meat.
/// </summary>
public enum PrototypeType
{
	archer,
	enemy_axeman,
	troll,
	spearman,
	knight,
	enemy_archer,
	man_lumberjack,
	man_fisher,
	man_mason,
	deer,
	boar,
	cow,
	sheep,
	man_miner,
	man_bartender,
	man_miller,
	man_farmer,
	man_wheet,
	man_worker,
	knight2h,
	man_pastor,
	man_healer,
	enemy_axeman_shield,
	enemy_knight2h,
	knight_beginner,
	knight2h_beginner,
	spearman_beginner,
	archer_beginner,
	man_hunter,
	man_lumberjack_emptyhand,
	man_miner_emptyhand,
	man_hunter_with_meat,
	ancient_archer,
	neutral_wolf,
	neutral_wolf_boss,
	man_merchant
}
