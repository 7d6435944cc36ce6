/*
 * On Awake, activates every listed GameObject, skipping null entries and a null array.
 */
using UnityEngine;

public class Enabler: MonoBehaviour
{
	public GameObject[] targets;

	private void Awake()
	{
		if (targets == null)
			return;
		foreach (GameObject go in targets)
			go?.SetActive(true);
	}
}
