// Stand-in of the Unity engine: UnityEngine.UI.RawImage (the texture is kept, nothing drawn).
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		[SerializeField]
		private Texture m_Texture;

		public Texture texture
		{
			get { return m_Texture; }
			set { m_Texture = value; }
		}
	}
}
