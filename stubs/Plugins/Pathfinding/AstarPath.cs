// Stands in for the A* Pathfinding Project: AstarPath, the scene object holding the navigation graph.
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
	public static AstarPath active;

	public AstarData astarData = new AstarData();

	private void Awake()
	{
		active = this;
		Scan();
	}

	private void OnDestroy()
	{
		if (active == this)
			active = null;
	}

	public void Scan()
	{
		astarData.gridGraph.Scan();
	}
}
