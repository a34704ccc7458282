/*
 * Serializable save record for a wall segment: current and original endpoints and corner flags,
 * edge and point ids, ids of adjacent walls and gates, and two int lists.
 */
using System.Collections.Generic;

[System.Serializable]
public class WallSave : BuildingSave
{
    public Vector3Ser start;
    public Vector3Ser end;
    public Vector3Ser originalStart;
    public Vector3Ser originalEnd;

    public bool isMiddleWall;
    public int edgeID = 0;
    public int pointAID;
    public int pointBID;
    public bool endIsCorner, startIsCorner, originalEndIsCorner, originalStartIsCorner;
    public int nextWallID;
    public int prevWallID;

    public int nextGateID;
    public int prevGateID;

    public List<int> m_onWallPositionsListNeighbours;
    public List<int> m_onWallPositionsListNoNeighbours;
}
