/*
 * Tests bounds against lists of 2D or 3D colliders and returns true on the first overlap, or false
 * for an empty list. The 2D path flattens every box onto z = 0 with unit depth, so a z offset
 * cannot prevent an overlap.
 */
using System.Collections.Generic;

using UnityEngine;

public static class BoundsExtensions
{
	public static Bounds ToBounds2D(this Bounds aBounds)
	{
		aBounds.center = (Vector2)aBounds.center;
		var size = aBounds.size;
		size.z = 1;
		aBounds.size = size;
		return aBounds;
	}

	public static bool IntersectColliders(this Bounds aBounds, IList<Collider2D> aColliders)
	{
		aBounds = aBounds.ToBounds2D();
		foreach (var c in aColliders)
		{
			if (c.bounds.ToBounds2D().Intersects(aBounds))
				return true;
		}
		return false;
	}

	public static bool IntersectColliders(this Bounds aBounds, IList<Collider> aColliders)
	{
		foreach (var c in aColliders)
		{
			if (c.bounds.Intersects(aBounds))
				return true;
		}
		return false;
	}
}
