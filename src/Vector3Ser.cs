/// <summary>
/// Serializable float triple; V builds a new Vector3, and its setter copies components back.
/// </summary>
[System.Serializable]
public struct Vector3Ser
{
    public float x, y, z;
    public UnityEngine.Vector3 V
    {
        get
        {
            return new UnityEngine.Vector3(x, y, z);
        }
        set
        {
            x = value.x;
            y = value.y;
            z = value.z;
        }
    }
}
