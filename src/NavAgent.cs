using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Leads its unit along grid paths: each frame it names the next waypoint through onMove (the unit moves itself
/// towards it) and calls onStop when the last one is reached.
/// </summary>
public class NavAgent : MonoBehaviour
{
	public float ReachDistance = 0.05f;

	/// <summary>
	/// The node tags the agent keeps to, a bit for each (roads are tag 1, paths and gates tag 3); 0 walks any node.
	/// </summary>
	public int TraversableTags;

	public event Action<Vector3> onMove;

	public Action onStop;

	/// <summary>
	/// Set while the fence builder looks whether a gate on the way has to open.
	/// </summary>
	public bool WaitForGateCheck { get; set; }

	private readonly List<Vector3> waypoints = new List<Vector3>();

	public bool IsMoving()
	{
		return waypoints.Count > 0;
	}

	public bool MoveToPoint(Vector3 _point)
	{
		return MoveToPoint(new[] { _point });
	}

	/// <summary>
	/// Walks through the points in turn, around whatever blocks the grid between them.
	/// </summary>
	public bool MoveToPoint(Vector3[] _points)
	{
		waypoints.Clear();
		if (!isActiveAndEnabled)
			return false;
		Vector3 from = transform.position;
		foreach (Vector3 point in _points)
		{
			AddPath(from, point);
			from = point;
		}
		var smooth = GetComponent<SimpleSmoothModifier>();
		if (smooth != null)
			smooth.Apply(waypoints);
		return waypoints.Count > 0;
	}

	private void AddPath(Vector3 _from, Vector3 _to)
	{
		GridGraph graph = AstarPath.active != null ? AstarPath.active.astarData.gridGraph : null;
		GraphNode start = graph != null ? graph.GetNearest(_from) : null;
		GraphNode end = graph != null ? graph.GetNearest(_to) : null;
		List<GraphNode> path = start != null && end != null ? KeepToTags(graph, start, end) ?? graph.Search(start, _n => _n == end, Free) : null;
		if (path != null)
			for (int i = 1; i < path.Count - 1; i++)
			{
				Vector3 node = (Vector3)path[i].position;
				waypoints.Add(new Vector3(node.x, _to.y, node.z));
			}
		waypoints.Add(_to);
	}

	private static bool Free(GraphNode _node)
	{
		return _node.Walkable || _node.mapObject == null;
	}

	private bool Traversable(GraphNode _node)
	{
		return (TraversableTags & (1 << (int)_node.Tag)) != 0;
	}

	/// <summary>
	/// For an agent with tags: from the start to the nearest node of its tags, along them to the one nearest the end,
	/// and on to the end; null when they do not join the two.
	/// </summary>
	private List<GraphNode> KeepToTags(GridGraph _graph, GraphNode _start, GraphNode _end)
	{
		if (TraversableTags == 0)
			return null;
		List<GraphNode> onto = _graph.Search(_start, Traversable, Free);
		List<GraphNode> off = _graph.Search(_end, Traversable, Free);
		List<GraphNode> along = onto != null && off != null ? _graph.Search(onto[onto.Count - 1], _n => _n == off[off.Count - 1], Traversable) : null;
		if (along == null)
			return null;
		off.Reverse();
		onto.AddRange(along.GetRange(1, along.Count - 1));
		onto.AddRange(off.GetRange(1, off.Count - 1));
		return onto;
	}

	public void Stop()
	{
		if (!IsMoving())
			return;
		waypoints.Clear();
		onStop.Execute();
	}

	private void Update()
	{
		if (!IsMoving())
			return;
		Vector3 next = waypoints[0];
		if (onMove != null)
			onMove(next);
		if ((transform.position - next).sqrMagnitude > ReachDistance * ReachDistance)
			return;
		waypoints.RemoveAt(0);
		if (waypoints.Count == 0)
			onStop.Execute();
	}

	private void OnDisable()
	{
		waypoints.Clear();
		WaitForGateCheck = false;
	}
}
