// Stands in for the A* Pathfinding Project: GridGraph, a width x depth grid of one-unit nodes centred on whole coordinates.
using System;
using System.Collections.Generic;
using Mimenia.SDK.Fences;
using UnityEngine;

namespace Pathfinding
{
	[Serializable]
	public class GridGraph
	{
		public int width = 100;
		public int depth = 100;
		public Vector3 center;

		[NonSerialized]
		public GridNode[] nodes = new GridNode[0];

		/// <summary>
		/// Index offsets of the neighbours: z-1, x+1, z+1, x-1.
		/// </summary>
		[NonSerialized]
		public int[] neighbourOffsets = new int[4];

		private int originX;
		private int originZ;

		public void Scan()
		{
			originX = Mathf.RoundToInt(center.x) - width / 2;
			originZ = Mathf.RoundToInt(center.z) - depth / 2;
			neighbourOffsets = new[] { -width, 1, width, -1 };
			nodes = new GridNode[width * depth];
			for (int i = 0; i < nodes.Length; i++)
				nodes[i] = new GridNode(this, i) { position = new Int3(originX + i % width, Mathf.RoundToInt(center.y), originZ + i / width) };
		}

		public GridNode GetNode(int _x, int _z)
		{
			return _x >= 0 && _x < width && _z >= 0 && _z < depth ? nodes[_z * width + _x] : null;
		}

		public GraphNode GetNearest(Vector3 _position)
		{
			if (nodes.Length == 0)
				return null;
			int x = Mathf.FloorToInt(_position.x + 0.5f) - originX;
			int z = Mathf.FloorToInt(_position.z + 0.5f) - originZ;
			return GetNode(Mathf.Clamp(x, 0, width - 1), Mathf.Clamp(z, 0, depth - 1));
		}

		/// <summary>
		/// Nodes whose centres lie in the bounds on x and z (the upper edges excluded).
		/// </summary>
		public List<GraphNode> GetNodesInArea(Bounds _bounds)
		{
			const float eps = 0.001f;
			var result = new List<GraphNode>();
			Vector3 min = _bounds.center - _bounds.extents;
			Vector3 max = _bounds.center + _bounds.extents;
			int xMin = Mathf.Max(0, Mathf.CeilToInt(min.x - eps) - originX);
			int xMax = Mathf.Min(width - 1, Mathf.CeilToInt(max.x - eps) - 1 - originX);
			int zMin = Mathf.Max(0, Mathf.CeilToInt(min.z - eps) - originZ);
			int zMax = Mathf.Min(depth - 1, Mathf.CeilToInt(max.z - eps) - 1 - originZ);
			for (int z = zMin; z <= zMax; z++)
				for (int x = xMin; x <= xMax; x++)
					result.Add(nodes[z * width + x]);
			return result;
		}

		/// <summary>
		/// Shortest path (breadth first, four neighbours) from the start to the first node that is an end,
		/// through passable nodes; null when none is reached.
		/// </summary>
		public List<GraphNode> Search(GraphNode _start, Predicate<GraphNode> _isEnd, Predicate<GraphNode> _passable)
		{
			var previous = new Dictionary<GraphNode, GraphNode> { { _start, null } };
			var queue = new Queue<GraphNode>();
			queue.Enqueue(_start);
			while (queue.Count > 0)
			{
				GraphNode node = queue.Dequeue();
				if (_isEnd(node))
				{
					var path = new List<GraphNode>();
					for (; node != null; node = previous[node])
						path.Insert(0, node);
					return path;
				}
				for (int d = 0; d < 4; d++)
				{
					GraphNode next = node.GetNeighboor((Direction)d);
					if (next != null && !previous.ContainsKey(next) && (_isEnd(next) || _passable(next)))
					{
						previous[next] = node;
						queue.Enqueue(next);
					}
				}
			}
			return null;
		}
	}
}
