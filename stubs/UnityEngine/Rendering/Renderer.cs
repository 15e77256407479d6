// Stand-in of the Unity engine: UnityEngine.Renderer, SpriteRenderer and MeshRenderer (values kept, nothing drawn).
namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField]
		private Material m_Material;

		public bool enabled { get; set; } = true;

		// Unity gives each renderer its own material; a renderer without one gets a blank material.
		public Material material
		{
			get { return m_Material != null ? m_Material : (m_Material = new Material(Shader.Find("Standard"))); }
			set { m_Material = value; }
		}

		public Material[] materials
		{
			get { return new[] { material }; }
		}

		public bool isVisible
		{
			get { return enabled && gameObject.activeInHierarchy; }
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField]
		private Sprite m_Sprite;

		[SerializeField]
		private Color m_Color = Color.white;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}
}
