/*
 * A collectible tied to a character, which can unlock that character and has an inspector-limited
 * rarity of 1 to 5.
 */
using UnityEngine;

public class CollectibleData: ScriptableObject
{
	public CharacterData targetCharacter;

	public bool unlockCharacter;
	public Sprite unlockIllustration;
	[Range(1,5)]
	public int rarity = 1;
}
