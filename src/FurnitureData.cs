/*
 * A furniture asset holding a display name and an ordered list of upgrade tiers, each with exp,
 * upgrade cost, dialogue and description.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityPickers;


public class FurnitureData: ScriptableObject
{
	[System.Serializable]
	public class Tier
	{
		public int exp;
		public int upgradeCost;
		public DialogueData dialogue;
		[TextArea]
		public string description;
	}

	public string fullname;
	public List<Tier> tiers;
}
