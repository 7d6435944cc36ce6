/*
 * A dictionary lookup that returns default(V) instead of throwing when the dictionary is null or
 * lacks the key.
 */
using System.Collections.Generic;
using UnityEngine;



public static class DictTryGetExtension
{
	public static V TryGet<K,V>(this Dictionary<K, V> dict, K key)
	{
		if (dict == null)
			return default(V);
		if (!dict.ContainsKey(key))
			return default(V);
		return dict[key];
	}
}
