/*
 * A dialogue script asset built from one Instruction, whose lists hold commands (clearing the
 * name, portrait, line, background, foreground or choice), lines, portraits, skins, moods,
 * backgrounds, sounds, nested dialogues and choice branching.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityPickers;


[CreateAssetMenu(menuName = "Data/Dialogue")]
public class DialogueData: ScriptableObject
{
	public enum Command
	{
		CLEAR_NAME,
		CLEAR_PORTRAIT,
		CLEAR_LINE,
		CLEAR_BACKGROUND,
		CLEAR_FOREGROUND,
		CLEAR_CHOICE,
	}

	[System.Serializable]
	public class Instruction : InstructionSet
	{
		public List<Command> command;
		public List<string> setName;

		[Default]
		public List<string> line;
		public List<PortraitInstance> portrait;
		public List<CharacterDataSkin> skin;
		public List<bool> skinMC;
		public List<int> skinMod;
		public List<CharacterData> portraitCharacter;
		public List<PortraitInstance.Mood> mood;
		public List<Sprite> background;
		public List<Sprite> foreground;
		public List<CharacterDataSkin> ifMCSkin;
		public List<string> ifMCName;
		public List<string> dialogueColor;
		public List<AudioClip> soundBg;
		public List<AudioClip> soundClip;
		public List<AudioClip> soundVoice;

		public List<DialogueData> subDialogue;
		public List<string> getChoices;
		public List<int> ifChoice;
	}
	public Instruction instruction;
	/// <summary>
	/// True when there is no Instruction, or when its instructions collection (inherited from
	/// InstructionSet) has no entries.
	/// </summary>
	public bool Empty { get => instruction == null || instruction.instructions.Count <= 0; }
}
