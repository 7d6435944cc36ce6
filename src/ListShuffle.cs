/*
 * An in-place Fisher–Yates shuffle using one shared System.Random. It returns the same list, so
 * calls can be chained.
 */
using System.Collections.Generic;
using UnityEngine;
using System;



public static class ListShuffle
{
	static System.Random rng = new System.Random();

	public static List<T> Shuffle<T>(this List<T> list)
	{
		int n = list.Count;
		while (n > 0) 
		{
			n--;
			int k = rng.Next(n + 1);
			var value = list[k];
			list[k] = list[n];
			list[n] = value;
		}
		return list;
	}
}
