/*
 * Prunes the delegate fields of an object each time a scene unloads, keeping only handlers whose
 * target object still exists. Setup looks up the fields once and reuses that array on every
 * unload.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public static class ClearCallbackOnSceneLoad
{
 	public static void Setup(object obj)
	{
		Type type = obj.GetType();
		// DeclaredOnly limits the search to fields declared on the object's runtime type, so
		// fields inherited from base classes are ignored.
		FieldInfo[] fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
		SceneManager.sceneUnloaded += (scene)=>
		{
			foreach (var field in fields)
			{
				if (!typeof(Delegate).IsAssignableFrom(field.FieldType)) 
					continue;

				Delegate d = (Delegate)field.GetValue(obj);
				if (d == null) 
					continue;

				var list = new List<Delegate>(d.GetInvocationList());
				d = null;

				foreach (Delegate item in list)
				{
					// Handlers with no target (static methods) are dropped as well, and
					// Equals(null) catches destroyed Unity objects whose C# reference is still
					// set.
					if (item.Target == null || item.Target.Equals(null))
						continue;
					if (typeof(Component).IsAssignableFrom(item.Target.GetType()))
					{
						try
						{
							var go = ((Component)item.Target).gameObject;
							if (go == null || go.Equals(null))
								continue;
						}
						catch (MissingReferenceException) { continue; }
					}
					if (d == null)
						d = item;
					else
						d = Delegate.Combine(d, item);
				}
				field.SetValue(obj, d);
			}
		};
	}
}
