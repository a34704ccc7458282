/// <summary>
/// Lists the animation states an agent can play. Values count up from NONE = 0 in declared order,
/// so ANIMATION_COUNT equals 32, the number of states before it.
/// </summary>
public enum AgentAnimationType
{
	NONE,
	STAND,
	RUN,
	WALK,
	COMBAT_STAND,
	RANGED_ATTACK_1,
	RANGED_ATTACK_2,
	RANGED_ATTACK_3,
	RANGED_ATTACK_4,
	RANGED_ATTACK_5,
	RANGED_AIM_1,
	RANGED_AIM_2,
	RANGED_AIM_3,
	RANGED_AIM_4,
	RANGED_AIM_5,
	MOVE_BACKWARDS,
	MELEE_ATTACK_1,
	MELEE_ATTACK_2,
	MELEE_ATTACK_3,
	MAN_HIT_AXE,
	MAN_HIT_PICKAXE,
	MAN_HIT_HAMMER,
	MAN_HIT_ROD,
	MAN_TAKE_WHEAT,
	EAT,
	SLEEP,
	GO_TO_SLEEP,
	HEALING,
	RUN_SHIELD_1,
	RUN_SHIELD_2,
	RUN_SHIELD_3,
	WORKER_ALL_WALK_CART,
	ANIMATION_COUNT,
}
