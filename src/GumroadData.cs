/*
 * Maps a product code to the list of characters it unlocks.
 */
using System.Collections.Generic;
using UnityEngine;

public class GumroadData : ScriptableObject
{
	public string productCode;
	public List<CharacterData> unlockCharacterList = new List<CharacterData>();
}
