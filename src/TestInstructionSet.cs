/*
 * A test asset whose InstructionSet has lines, portraits, moods, titles and clear flags.
 * OnValidate is empty, so edits run no checks.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/TestInstruction")]
public class TestInstructionSet : ScriptableObject
{
	[System.Serializable]
	public class Instructions: InstructionSet
	{
		[Default]
		public List<string> lines;
		
		public List<PortraitInstance> portrait;
		public List<PortraitInstance.Mood> mood;
		public List<string> title;
		public List<bool> clear;
	}
	public Instructions instructions;



	private void OnValidate()
	{
		
	}
}
