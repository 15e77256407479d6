// Stands in for the A* Pathfinding Project: Int3, a node's position (whole world units in this stand-in).
using UnityEngine;

namespace Pathfinding
{
	public struct Int3
	{
		public int x;
		public int y;
		public int z;

		public Int3(int x, int y, int z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static explicit operator Vector3(Int3 position)
		{
			return new Vector3(position.x, position.y, position.z);
		}
	}
}
