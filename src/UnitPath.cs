using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A graph of waypoints for walking units: each node is a box to stand in, with a waiting time and the nodes to go on to.
/// </summary>
[Serializable]
public class UnitPath
{
	[Serializable]
	public class NodeData
	{
		public BoxCollider Point;
		public float WaitMin = 1f;
		public float WaitMax = 3f;

		/// <summary>
		/// Indices of the nodes a unit may go to from here; any other node when empty.
		/// </summary>
		public List<int> Links = new List<int>();
	}

	public List<NodeData> Nodes = new List<NodeData>();

	public bool IsEmtpy()
	{
		return Nodes.Count == 0;
	}

	public BoxCollider GetFirst()
	{
		return Nodes.Count > 0 ? Nodes[0].Point : null;
	}

	public NodeData GetRandom()
	{
		return Nodes.Count > 0 ? Nodes[UnityEngine.Random.Range(0, Nodes.Count)] : new NodeData();
	}

	public BoxCollider GetNearest(Vector3 _position)
	{
		BoxCollider nearest = null;
		float best = float.MaxValue;
		foreach (NodeData node in Nodes)
		{
			if (node.Point == null)
				continue;
			float distance = (node.Point.GetPoint() - _position).sqrMagnitude;
			if (distance < best)
			{
				best = distance;
				nearest = node.Point;
			}
		}
		return nearest;
	}

	/// <summary>
	/// A random node to go to from the current one, going back to the previous one only when there is no other.
	/// </summary>
	public NodeData GetNext(BoxCollider _current, BoxCollider _previous)
	{
		int index = Nodes.FindIndex(_n => _n.Point == _current);
		if (index < 0)
			return GetRandom();
		var next = new List<NodeData>();
		if (Nodes[index].Links.Count > 0)
			foreach (int link in Nodes[index].Links)
				next.Add(Nodes[link]);
		else
			next.AddRange(Nodes);
		next.RemoveAll(_n => _n.Point == _current);
		if (next.Count > 1)
			next.RemoveAll(_n => _n.Point == _previous);
		return next.Count > 0 ? next[UnityEngine.Random.Range(0, next.Count)] : Nodes[index];
	}

	public void DrawGizmos()
	{
		foreach (NodeData node in Nodes)
			if (node.Point != null)
				foreach (int link in node.Links)
					if (Nodes[link].Point != null)
						Gizmos.DrawLine(node.Point.GetPoint(), Nodes[link].Point.GetPoint());
	}
}
