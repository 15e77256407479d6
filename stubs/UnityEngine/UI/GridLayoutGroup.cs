// Stand-in of the Unity engine: UnityEngine.UI.GridLayoutGroup (the cell size is kept; children are not laid out).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class GridLayoutGroup : UIBehaviour
	{
		[SerializeField]
		private Vector2 m_CellSize = new Vector2(100f, 100f);

		public Vector2 cellSize
		{
			get { return m_CellSize; }
			set { m_CellSize = value; }
		}
	}
}
