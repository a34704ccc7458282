/*
 * Serializable lake records, each storing circles as a position and radius. There is also a plain
 * pair that ties a WallCreator to an edge id.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct LakeCircle
{
	public Vector3Ser position;
	public float radius;

	public LakeCircle(Vector3 p, float r)
	{
		position = new Vector3Ser();
		position.V = p;
		radius = r;
	}
}

[System.Serializable]
public class LakeSave : ResourceSave
{
	public List<LakeCircle> circles;
}

public class LockedMapEdge
{
	public WallCreator cell;
	public int edgId;

	public LockedMapEdge(WallCreator _cell, int _edgeId)
	{
		cell = _cell;
		edgId = _edgeId;
	}
}
