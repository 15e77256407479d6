using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Outlines the nodes of a map area the player is looking at buying.
/// </summary>
public class AreaHighlight : MonoBehaviour
{
	public static AreaHighlight instance;

	/// <summary>
	/// The outline object, put over the middle of the area while shown.
	/// </summary>
	public GameObject Outline;

	private void Awake()
	{
		instance = this;
	}

	public void ShowHighlight(List<GraphNode> _nodes)
	{
		if (Outline == null || _nodes == null || _nodes.Count == 0)
			return;
		Vector3 center = Vector3.zero;
		foreach (GraphNode node in _nodes)
			center += (Vector3)node.position;
		Outline.transform.position = center / _nodes.Count;
		Outline.SetActive(true);
	}

	public void HideHighlight()
	{
		if (Outline != null)
			Outline.SetActive(false);
	}
}
