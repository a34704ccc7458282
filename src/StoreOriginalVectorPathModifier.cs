/*
 * Path modifier with order -1, so it runs before modifiers of higher order and copies the
 * unmodified vector path into a public list; an empty or missing path leaves the last copy in
 * place.
 */
using Pathfinding;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
[AddComponentMenu("Pathfinding/Modifiers/StoreOriginalVectorPath Modifier")]
public class StoreOriginalVectorPathModifier : MonoModifier
{
	public override int Order { get { return -1; } }

	public List<Vector3> vectorPath = new List<Vector3>();

	public override void Apply(Path p)
	{
		if (p.path == null || p.path.Count == 0 || p.vectorPath == null || p.vectorPath.Count == 0) return;
		vectorPath.Clear();
		vectorPath.AddRange(p.vectorPath);
	}
}
