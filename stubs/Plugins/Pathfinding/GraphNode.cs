// Stands in for the A* Pathfinding Project (the project's modified copy): GraphNode with the game's map data.
using System.Collections.Generic;
using Mimenia.SDK.Fences;

namespace Pathfinding
{
	public abstract class GraphNode
	{
		public Int3 position;

		/// <summary>
		/// Index of the map area the node belongs to, -1 outside every area.
		/// </summary>
		public int area = -1;

		/// <summary>
		/// The object standing on the node.
		/// </summary>
		public MapObject mapObject;

		/// <summary>
		/// Objects whose safety ring covers the node.
		/// </summary>
		public List<MapObject> SafetyZones = new List<MapObject>();

		public int NodeIndex { get; protected set; }

		public uint Tag { get; set; }

		public uint Penalty { get; set; }

		public bool Walkable { get; set; } = true;

		public abstract GraphNode GetNeighboor(Direction _direction);

		public MapObject GetMapObjectBySafetyNode()
		{
			foreach (MapObject mapObject in SafetyZones)
				if (mapObject != null)
					return mapObject;
			return null;
		}
	}
}
