/*
 * Builds a path like Root/Child/Leaf by putting each ancestor's name in front, walking up the
 * transform parents.
 */
using UnityEngine;

public static class GameObjectExtension
{
	public static string GetHierarchyName(this GameObject go)
	{
		string name = go.name;
		if (go.transform != null)
		{
			for (var pT = go.transform.parent; pT != null; pT = pT.parent)
				name = pT.name + "/" + name;
		}
		return name;
	}
}
