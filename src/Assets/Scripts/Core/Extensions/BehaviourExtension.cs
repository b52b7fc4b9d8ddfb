/*
 * Returns the behaviour's slash-separated hierarchy path, or just its own name when it has no game
 * object.
 */
using UnityEngine;

public static class BehaviourExtension
{
	public static string GetHierarchyName(this Behaviour behaviour)
	{
		if (behaviour.gameObject != null)
			return behaviour.gameObject.GetHierarchyName();
		return behaviour.name;
	}
}
