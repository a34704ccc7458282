/// <summary>
/// Which exit target a no-save pause message is about, MAIN_MENU or EXIT_GAME.
/// </summary>
public enum PauseGUINoSaveMSGType
{
	MAIN_MENU,
	EXIT_GAME
}
