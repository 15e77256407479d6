// Stand-in of the Unity engine: UnityEngine.GUIContent.
namespace UnityEngine
{
	public class GUIContent
	{
		public GUIContent(string text, Texture image)
		{
			this.text = text;
			this.image = image;
		}

		public string text { get; set; }

		public Texture image { get; set; }
	}
}
