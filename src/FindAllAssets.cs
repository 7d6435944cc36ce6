/*
 * Uses Resources.FindObjectsOfTypeAll to return every loaded object of type T, including inactive
 * objects and assets, as a typed list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;



public class FindAllAssets
{
	public static List<T> Find<T>() where T: Object
	{
		var items = new List<T>();
		foreach (var item in Resources.FindObjectsOfTypeAll(typeof(T)))
			items.Add((T)item);
		return items;
	}
}
