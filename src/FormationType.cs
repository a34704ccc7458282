/// <summary>
/// Formation shapes; QUAD is the only one, with value 0.
/// </summary>
public enum FormationType
{
	QUAD
}
