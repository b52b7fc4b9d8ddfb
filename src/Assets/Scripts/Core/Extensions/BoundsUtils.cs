/*
 * Grows the first collider's bounds to enclose every other collider's bounds, so the array needs
 * at least one element.
 */
using UnityEngine;

public static class BoundsUtils
{
	public static Bounds ComputeEncompassingBounds(Collider2D[] aColliders)
	{
		var bounds = aColliders[0].bounds;

		for (int i = 1, l = aColliders.Length; i < l; ++i)
			bounds.Encapsulate(aColliders[i].bounds);

		return bounds;
	}
}
