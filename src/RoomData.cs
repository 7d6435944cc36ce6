/*
 * A room asset linking a character and a room prefab to its intro, confession and banter dialogues
 * and its background music.
 */
using System.Collections.Generic;
using UnityEngine;



[CreateAssetMenu(menuName = "Data/Room")]
public class RoomData : ScriptableObject
{
	public CharacterData character;
	[UnityPickers.AssetPicker("")]
	public RoomInstance instance;

	[Space(32)]
	public DialogueData introDialogue;
	public DialogueData confessionDialogue;
	public List<DialogueData> banterDialogues;
	public AudioClip bgm;
}
