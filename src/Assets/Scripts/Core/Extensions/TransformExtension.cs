/*
 * Transform helpers: reset the local pose to identity values, and destroy every child, either
 * immediately or at the end of the frame.
 */
using UnityEngine;

public static class TransformExtension
{
	public static void ResetLocal(this Transform aTransform)
	{
		aTransform.localPosition = Vector3.zero;
		aTransform.localRotation = Quaternion.identity;
		aTransform.localScale = Vector3.one;
	}

	public static void DestroyChildren(this Transform aTransform, bool aImmediate)
	{
		// Going from the last child down keeps the remaining indices valid while DestroyImmediate
		// removes children at once.
		for (int i = aTransform.childCount - 1; i >= 0; --i)
		{
			if (aImmediate) Object.DestroyImmediate(aTransform.GetChild(i).gameObject);
			else Object.Destroy(aTransform.GetChild(i).gameObject);
		}
	}
}
