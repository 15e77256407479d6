using System;
using UnityEngine;

/// <summary>
/// A route of vehicles through transform nodes, readable in both directions.
/// </summary>
public class BezierPath : MonoBehaviour
{
	public Transform[] nodes = new Transform[0];

	private Transform[] reversed;

	public Transform[] reverseNodes
	{
		get
		{
			if (reversed == null || reversed.Length != nodes.Length)
			{
				reversed = (Transform[])nodes.Clone();
				Array.Reverse(reversed);
			}
			return reversed;
		}
	}

	public int count
	{
		get { return nodes.Length; }
	}

	public Vector3 this[int _index]
	{
		get { return nodes[_index].position; }
	}
}
