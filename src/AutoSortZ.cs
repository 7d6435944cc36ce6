/*
 * Sets z to y/100 on Awake and whenever the transform changes; for example, y 250 gives z 2.5.
 */
using UnityEngine;

public class AutoSortZ : MonoBehaviour
{
	void Awake()
	{
		SortZ();
	}

	void SortZ()
	{
		var p = transform.position;
		p.z = p.y / 100; 
		transform.position = p;
	}

	void LateUpdate()
	{
		if(transform.hasChanged)
		{
			SortZ();
		}
	}
}
