/*
 * Places a gate marker at the midpoint of the edge between two map points, facing along that edge.
 * GatePointSave and GatePointSave2 are serializable records of the edge's point ids, wall type and
 * hidden flag, and the second adds an id. A gate starts inactive. Show makes it visible unless it
 * is marked hidden. GetGateType turns the wall type into the matching gate building type.
 */
using TMPro;
using UnityEngine;

[System.Serializable]
public class GatePointSave
{
    public int pointAID;
    public int pointBID;
    public BuildingType wallType;
    public bool hiden = false;
}

[System.Serializable]
public class GatePointSave2
{
    public int id;
    public int pointAID;
    public int pointBID;
    public BuildingType wallType;
    public bool hiden = false;

    public int test2 = 0;
}

public class GatePoint : MonoBehaviourWithID
{
    public BuildingType wallType = BuildingType.WOOD_FENCE;
    public GameObject mapPointA;
    public GameObject mapPointB;
    public bool hiden = false;

    public void Init(GameObject A, GameObject B)
    {
        // Example: A=(0,2,0) and B=(4,5,0) give dirAB=(4,0,0), pos=(2,2,0), and the right axis
        // points along +x.
        Vector3 dirAB = B.transform.position - A.transform.position;
        dirAB.y = 0;
        Vector3 pos = A.transform.position + dirAB / 2f;
        pos.y = Mathf.Min(A.transform.position.y, B.transform.position.y);
        transform.position = pos;
        transform.right = dirAB;
        mapPointA = A;
        mapPointB = B;
        // The marker stays hidden until Show(true) is called.
        gameObject.SetActive(false);
        gameObject.name = "gate_point " + id;
    }

    public bool IsOnEdge(GameObject A, GameObject B)
    {
        // The check ignores order, so edge A-B and edge B-A match.
        if ((mapPointA == A && mapPointB == B) || (mapPointA == B && mapPointB == A))
        {
            return true;
        }
        return false;
    }

    public bool HaveMapPoint(GameObject A, GameObject B)
    {
        return mapPointA == A || mapPointA == B || mapPointB == A || mapPointB == B;
    }

    public void Show(bool flag)
    {
        // A hidden gate can still be switched off, but it can never be switched on.
        if (flag && hiden == true)
        {
            return;
        }
        gameObject.SetActive(flag);
    }

    public BuildingType GetGateType()
    {
        switch (wallType)
        {
            case BuildingType.WOOD_FENCE:
                return BuildingType.GATE_FENCE;
            case BuildingType.WOOD_WALL:
                return BuildingType.GATE_WOOD;
            case BuildingType.STONE_WALL:
                return BuildingType.GATE_STONE;
        }
        // Any wall type not listed falls back to a fence gate.
        return BuildingType.GATE_FENCE;
    }

    public Vector3 position { get => transform.position; }

    public bool active { get => !hiden && gameObject.activeSelf; }
}
