/*
 * Editor gizmo pass that brings the input angle and the day angle into the 0-360 range, with night
 * taken as day plus 180. It then logs how far the angle lies from the night direction, both as raw
 * arcs and as a ratio.
 */
using UnityEngine;

public class Angle360Test : MonoBehaviour
{
    public float angle;
    [Space(10)]
    public float angle360;
    [Space(10)]
    public float m_dayAngle = 340;
    public float m_dayAngle360;
    public float m_nightAngle360;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnDrawGizmos()
    {
        m_dayAngle360 = HandyFunctions.SetAngleTo360(m_dayAngle);
        m_nightAngle360 = HandyFunctions.SetAngleTo360(m_dayAngle + 180);
        angle360 = HandyFunctions.SetAngleTo360(angle);
        float f = HandyFunctions.SetAngleTo360(angle360 - m_nightAngle360);
        float s = HandyFunctions.SetAngleTo360(360 - f);
        // The smaller of f and 360 - f is the shorter arc to the night direction. Dividing by 180
        // gives 0 when the angle points at night and 1 when it points straight opposite.
        float nightA = Mathf.Min(f, s)/ 180;
        Debug.Log(((int)f).ToString() + " " + ((int)s).ToString() + "  " + nightA);


    }
}
