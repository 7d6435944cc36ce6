/*
 * A room scene component that owns a navigation graph of nodes. In the saved form, neighbor links
 * are stored as indices into nodes. DeserializeNodes runs in Awake and rebuilds them into
 * symmetric HashSets; it also assigns each node's index, links furniture back to nodes and
 * resolves the starting node. SerializeNodes converts the links back to indices. Awake also loads
 * the RoomState by asset name and collects the child furniture.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;


public class RoomInstance: MonoBehaviour
{
	[Serializable]
	public class Node
	{
		public Vector2 position;
		[HideInInspector]
		public FurnitureInstance furnitureInstance;
		[NonSerialized]
		public int index;
		/// <summary>
		/// This is the saved form of the links; DeserializeNodes rebuilds neighbors from it.
		/// </summary>
		public List<int> neighborIndices = new List<int>();
		[NonSerialized]
		public HashSet<Node> neighbors = new HashSet<Node>();
	}

	public RoomData data;
	[NonSerialized]
	public RoomState state;
	public List<Node> nodes = new List<Node>();
	public int startingNodeIndex;
	[NonSerialized]
	public Node startingNode;
	private List<FurnitureInstance> furnitureInstances = new List<FurnitureInstance>();

	public IEnumerable<FurnitureInstance> FurnitureInstances
	{
		get
		{
			foreach (var item in furnitureInstances)
				yield return item;
		}
	}
	public int FurnitureInstancesCount { get => furnitureInstances.Count; }
	public FurnitureInstance FirstFurnitureInstance { get => furnitureInstances[0]; }

	void Awake()
	{
		DeserializeNodes();
		state = Model.State.RoomState(data.name);
		furnitureInstances = new List<FurnitureInstance>(gameObject.GetComponentsInChildren<FurnitureInstance>());
		foreach (var item in furnitureInstances)
		{
			item.gameObject.AddComponent<AutoSortZ>();
		}
	}

	public void SerializeNodes()
	{
		// Null entries are removed before indexing, because the stored indices are positions in
		// this list.
		nodes.RemoveAll((n)=>n==null);
		foreach (var node in nodes)
		{
			node.neighborIndices.Clear();
			foreach (var neighbor in node.neighbors)
			{
				if (neighbor == null)
					continue;
				// A neighbor no longer in nodes is dropped rather than being saved as -1.
				if (!nodes.Contains(neighbor))
					continue;
				node.neighborIndices.Add(nodes.IndexOf(neighbor));
			}
		}
		// IndexOf gives -1 for a missing or null starting node, and DeserializeNodes turns -1 back
		// into null.
		startingNodeIndex = nodes.IndexOf(startingNode);
	}

	public void DeserializeNodes()
	{
		nodes.RemoveAll((n)=>n==null);
		int i = 0;
		foreach (var node in nodes)
		{
			// The index must equal the node's position in nodes, because CalculatePath uses it to
			// address its arrays.
			node.index = i;
			i++;
			node.neighbors.Clear();
			foreach (var index in node.neighborIndices)
			{
				if (index >= 0 && index < nodes.Count)
				{
					node.neighbors.Add(nodes[index]);
					// Links are added in both directions, so one stored index is enough to connect
					// a pair.
					nodes[index].neighbors.Add(node);
				}
			}
			if (node.furnitureInstance)
				node.furnitureInstance.node = node;
		}
		startingNode = startingNodeIndex >= 0 && startingNodeIndex < nodes.Count ? nodes[startingNodeIndex] : null;
	}

	public List<Node> GetRandomizedFurnitureNodes()
	{
		var list = new List<Node>();
		foreach (var node in nodes)
		{
			if (node.furnitureInstance != null)
				list.Add(node);
		}
		list.Shuffle();
		return list.Shuffle();
	}

	public List<Node> GetRandomizedNodes()
	{
		// Shuffles a copy, so the order of nodes, and therefore every index, stays intact.
		return new List<Node>(this.nodes).Shuffle();
	}

	/// <summary>
	/// Finds the route with the lowest sum of squared segment lengths, using a label-correcting
	/// search: a node is re-queued whenever its distance improves. The result contains the nodes
	/// after from_node up to and including to_node. It returns null when the two ends are the same
	/// node or when to_node cannot be reached.
	/// </summary>
	public List<Node> CalculatePath(Node from_node, Node to_node)
	{
		if (from_node == to_node)
			return null;
		var came_from = new int[nodes.Count];
		var distances = new float[nodes.Count];
		for (var i = 0; i < nodes.Count; i ++)
		{
			came_from[i] = -1;
			distances[i] = -1;
		}
		distances[from_node.index] = 0;
		var queue = new Queue<Node>();
		queue.Enqueue(from_node);
		while (queue.Count > 0)
		{
			var current = queue.Dequeue();
			foreach (var adjacent in current.neighbors)
			{
				// Squared lengths favour several short hops: two hops of length 1 cost 2, while
				// one direct hop of length 2 costs 4.
				var dist = distances[current.index] + (adjacent.position - current.position).sqrMagnitude;
				if (came_from[adjacent.index] < 0 || dist < distances[adjacent.index])
				{
					came_from[adjacent.index] = current.index;
					distances[adjacent.index] = dist;
					queue.Enqueue(adjacent);
				}
			}
		}
		if (came_from[to_node.index] < 0)
			return null;
		var result = new List<Node>();
		var curr = to_node.index;
		// Walks came_from back from to_node, so from_node itself is never added.
		while (curr != from_node.index)
		{
			result.Add(nodes[curr]);
			curr = came_from[curr];
		}
		result.Reverse();
		return result;
	}
}
