/*
 * An inspector attribute that carries a field name and exposes it read-only through Field.
 */
using UnityEngine;


public class PropertyMapEnum: PropertyAttribute
{
	string field;
	public string Field { get => field; } 

	public PropertyMapEnum(string field)
	{
		this.field = field;
	}

}
