// Stand-in of the Unity engine: UnityEngine.TextMesh (values kept, nothing drawn).
namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		public string text { get; set; } = string.Empty;

		public float characterSize { get; set; } = 1f;
	}
}
