using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Marks the list field that a plain instruction falls back to.
/// </summary>
public class DefaultAttribute : PropertyAttribute { }

/// <summary>
/// An indented list of instructions. Each entry names one of the subclass's list fields ("line",
/// "mood"...) and an index into it; the entries are read as a tree of nodes.
/// </summary>
[Serializable]
public class InstructionSet
{
	[Serializable]
	public class Entry
	{
		public string type;
		public int index;
		public int indent;
	}

	public class InstructionNode
	{
		public string type;
		public object value;
		public int indent;
		/// <summary>
		/// The entry right after this one, when it is indented deeper.
		/// </summary>
		public InstructionNode child;
		/// <summary>
		/// The first later entry indented no deeper than this one.
		/// </summary>
		public InstructionNode next;
	}

	public List<Entry> instructions = new List<Entry>();

	[NonSerialized]
	InstructionNode startingNode;

	public InstructionNode StartingInstructionNode
	{
		get
		{
			if (startingNode == null && instructions.Count > 0)
				startingNode = BuildNodes()[0];
			return startingNode;
		}
	}

	List<InstructionNode> BuildNodes()
	{
		var nodes = new List<InstructionNode>();
		foreach (var entry in instructions)
		{
			var list = GetType().GetField(entry.type, BindingFlags.Public | BindingFlags.Instance)?.GetValue(this) as System.Collections.IList;
			var value = list != null && entry.index >= 0 && entry.index < list.Count ? list[entry.index] : null;
			nodes.Add(new InstructionNode() { type = entry.type, value = value, indent = entry.indent });
		}
		for (int i = 0; i < nodes.Count; i++)
		{
			if (i + 1 < nodes.Count && nodes[i + 1].indent > nodes[i].indent)
				nodes[i].child = nodes[i + 1];
			for (int j = i + 1; j < nodes.Count; j++)
			{
				if (nodes[j].indent <= nodes[i].indent)
				{
					nodes[i].next = nodes[j];
					break;
				}
			}
		}
		return nodes;
	}
}
