/*
 * Marks the midpoint between two objects on one edge of a WallCreator cell, with the edge numbered
 * as the comment below gives.
 */
using UnityEngine;

public class CardinalPoint
{
    public Vector3 position;
    
    public float x
    {
        get
        {
            return this.position.x;
        }
    }
    public float z
    {
        get
        {
            return this.position.z;
        }
    }

    /// <summary>
    /// 0 - N, 1 - E, 2 - S, 3 - W
    /// </summary>
    public int edge;
    public GameObject A;
    public GameObject B;
    public WallCreator cell;
    public CardinalPoint(GameObject _A, GameObject _B, WallCreator _cell, int _edge)
    {
        A = _A; B = _B;
        // The midpoint is computed once here; moving A or B later does not update it.
        position = ((A.transform.position + B.transform.position) / 2);
        cell = _cell;
        edge = _edge;
    }
}
