/// <summary>
/// Quest kinds: DEFAULT is 0, then wall, tower and army quests.
/// </summary>
public enum QuestType
{
	DEFAULT,
	QUEST_WALL,
	QUEST_TOWER,
	QUEST_ARMY
}
