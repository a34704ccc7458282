/// <summary>
/// Save item modes: none, load level or save level.
/// </summary>
public enum SaveItemMode 
{
	NONE,
    LOAD_LEVEL,
	SAVE_LEVEL,
}
