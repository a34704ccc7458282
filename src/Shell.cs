/*
 * Base for siege projectiles. It keeps the current and previous tracked positions, both reset to
 * the spawn point on enable. It also chops trees in a radius, felling each one horizontally away
 * from the impact point.
 */
using System.Collections.Generic;
using UnityEngine;

public class Shell : Projectile
{
	protected Vector3 prevPos = Vector3.zero;
	protected Vector3 pos = Vector3.zero;

	protected virtual void OnEnable()
	{
		pos = transform.position;
		prevPos = pos;
	}

	protected void DestroyTrees(Vector3 position, float radius)
	{
		List<Tree2> trees = TreesGenerator.instance.GetTreesInRadius(position, false, radius);
		foreach (var t in trees)
		{
			Vector3 dir = (t.position - position).normalized;
			// The vertical part is dropped after normalizing, so trees are felled along the
			// ground.
			dir.y = 0;
			t.Chop(dir, true);
		}
	}
}
