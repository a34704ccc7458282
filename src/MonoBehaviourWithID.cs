/*
 * Numbers instances from a static counter. LoadID takes a saved id and moves the counter past it.
 */
using UnityEngine;

public class MonoBehaviourWithID : MonoBehaviour
{
    private static int ID = 0;

    private int m_id = ID++;
    
    public int id
    {
        get
        {            
            return m_id;
        }
    }

    public void LoadID(int val)
    {
        m_id = val;
        // Counter 5, loading id 9: the counter becomes 10.
        ID = Mathf.Max(ID, val) + 1;
    }

    public static void ResetID()
    {
        ID = 0;
    }
}
