// Stand-in of the Unity engine: UnityEngine.Material (values kept, nothing drawn).
namespace UnityEngine
{
	public class Material : Object
	{
		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Shader shader { get; set; }

		public Color color { get; set; } = Color.white;

		public Texture mainTexture { get; set; }

		public Vector2 mainTextureOffset { get; set; }

		public Vector2 mainTextureScale { get; set; } = Vector2.one;

		// Only the main texture's offset is kept.
		public void SetTextureOffset(string name, Vector2 value)
		{
			if (name == "_MainTex")
				mainTextureOffset = value;
		}
	}
}
