/// <summary>
/// Serializable neutral amounts with explicit values, from NONE 0 to DEMO 3.
/// </summary>
[System.Serializable]
public enum NeutralsAmmount
{
    NONE = 0,
    STANDARD = 1,
    ALOT = 2,
    DEMO = 3
}
