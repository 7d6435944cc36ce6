using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A template behaviour: ReInstantiate makes one active copy of it per item, beside it, and hides
/// the template itself.
/// </summary>
public abstract class InstantiableBehaviour<T> : MonoBehaviour
{
	protected T instanceData;
	public T InstanceData { get => instanceData; }

	List<InstantiableBehaviour<T>> instances = new List<InstantiableBehaviour<T>>();
	public IEnumerable<InstantiableBehaviour<T>> Instances { get => instances; }

	/// <summary>
	/// Called on each copy once its item is set.
	/// </summary>
	public abstract void OnInstantiated();

	public List<InstantiableBehaviour<T>> ReInstantiate(IEnumerable<T> items)
	{
		// Copies made by an earlier call are removed first.
		foreach (var instance in instances)
		{
			if (instance != null)
				Destroy(instance.gameObject);
		}
		instances = new List<InstantiableBehaviour<T>>();
		gameObject.SetActive(false);

		foreach (var item in items)
		{
			var instance = Instantiate(this, transform.parent);
			instance.instanceData = item;
			instance.gameObject.SetActive(true);
			instance.OnInstantiated();
			instances.Add(instance);
		}
		return instances;
	}
}
