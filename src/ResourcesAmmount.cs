/// <summary>
/// Serializable resource density choices, with SPARSE as 0 and DEMO last.
/// </summary>
[System.Serializable]
public enum ResourcesAmmount
{
	SPARSE,
	STANDARD,
	ABUNDANT,
	DEMO
}
