// Stands in for the A* Pathfinding Project: AstarData, the graphs of AstarPath (one grid graph here).
using System;

namespace Pathfinding
{
	[Serializable]
	public class AstarData
	{
		public GridGraph gridGraph = new GridGraph();
	}
}
