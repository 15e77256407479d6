// Stand-in of the Unity engine: UnityEngine.EventSystems.PointerEventData (positions in screen pixels).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class PointerEventData : BaseEventData
	{
		public List<GameObject> hovered = new List<GameObject>();

		public GameObject pointerPress { get; set; }

		public Vector2 position { get; set; }

		public Vector2 pressPosition { get; set; }
	}
}
