/*
 * A component whose Start and Update are empty, so it has no effect.
 */
using UnityEngine;

public class RoomProgress : MonoBehaviour
{
	void Start()
	{
		
	}

	void Update()
	{
		
	}
}
