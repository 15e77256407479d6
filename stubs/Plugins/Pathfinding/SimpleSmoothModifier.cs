// Stands in for the A* Pathfinding Project: SimpleSmoothModifier, which straightens the paths of its object.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public class SimpleSmoothModifier : MonoBehaviour
	{
		/// <summary>
		/// Drops the waypoints that lie on a straight line between their neighbours.
		/// </summary>
		public void Apply(List<Vector3> _path)
		{
			for (int i = _path.Count - 2; i > 0; i--)
			{
				Vector3 a = _path[i] - _path[i - 1];
				Vector3 b = _path[i + 1] - _path[i];
				if (Vector3.Cross(a, b).sqrMagnitude < 0.0001f && Vector3.Dot(a, b) > 0f)
					_path.RemoveAt(i);
			}
		}
	}
}
