// Stand-in of the Unity engine: UnityEngine.Canvas and CanvasGroup (values kept, nothing drawn).
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}
}
