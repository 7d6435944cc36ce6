/*
 * A designer-created asset describing a character: display name, whether it starts locked, a
 * default skin, alternative skins and description text.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;


[CreateAssetMenu(menuName = "Data/Character")]
public class CharacterData : ScriptableObject
{
	public string characterName;
	public bool defaultLocked;
	public CharacterDataSkin defaultSkin;
	public List<CharacterDataSkin> skins;

	[TextArea]
	public string description;
	[TextArea]
	public string descriptionCredit;
}
