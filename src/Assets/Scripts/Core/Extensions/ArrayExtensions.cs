/*
 * Generic array helpers for picking a random element, wrapping an index into range, filling every
 * slot and running an action on each element.
 */
using System;
using UnityEngine;

public static class ArrayExtensions
{
	public static T RandomPick<T>(this T[] aArray)
	{
		return aArray[UnityEngine.Random.Range(0, aArray.Length)];
	}

	public static int RepeatIndex<T>(this T[] aArray, int aIndex)
	{
		var len = aArray.Length;
		var cycleIdx = aIndex % len;
		// C# % keeps the dividend's sign, so -1 % 5 is -1, and adding len turns it into 4.
		if (cycleIdx < 0) cycleIdx += len;
		return cycleIdx;
	}

	public static void Fill<T>(this T[] aArray, T aValue)
	{
		for (int i = 0, l = aArray.Length; i < l; ++i) aArray[i] = aValue;
	}

	public static void ForEach<T>(this T[] aArray, Action<T> aAction)
	{
		for (int i = 0, l = aArray.Length; i < l; ++i) aAction(aArray[i]);
	}
}
