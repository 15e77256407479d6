// Stands in for the A* Pathfinding Project: GridNodeBase and GridNode, the nodes of a GridGraph.
using Mimenia.SDK.Fences;

namespace Pathfinding
{
	public abstract class GridNodeBase : GraphNode
	{
		protected readonly GridGraph graph;

		protected GridNodeBase(GridGraph _graph, int _index)
		{
			graph = _graph;
			NodeInGridIndex = _index;
			NodeIndex = _index;
		}

		public int NodeInGridIndex { get; private set; }

		// UP and DOWN step along z (-1 / +1), LEFT and RIGHT along x (+1 / -1), as the fence builder reads them.
		public override GraphNode GetNeighboor(Direction _direction)
		{
			int x = NodeInGridIndex % graph.width;
			int z = NodeInGridIndex / graph.width;
			switch (_direction)
			{
				case Direction.UP: z--; break;
				case Direction.DOWN: z++; break;
				case Direction.LEFT: x++; break;
				case Direction.RIGHT: x--; break;
			}
			return graph.GetNode(x, z);
		}
	}

	public class GridNode : GridNodeBase
	{
		public GridNode(GridGraph _graph, int _index) : base(_graph, _index)
		{
		}
	}
}
