// Stand-in of the Unity engine: UnityEngine.UI.Image (values kept, nothing drawn).
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		[SerializeField]
		private Sprite m_Sprite;

		[SerializeField]
		private float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}
}
