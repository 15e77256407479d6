// Stand-in of the Unity engine: UnityEngine.UI.Graphic and MaskableGraphic (values kept, nothing drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField]
		private Color m_Color = Color.white;

		[SerializeField]
		private Material m_Material;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public virtual Material material
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public virtual void SetNativeSize()
		{
		}

		// Unity fades the drawn alpha, not color; with nothing drawn there is nothing to fade.
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}
}
