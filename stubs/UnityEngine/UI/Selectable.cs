// Stand-in of the Unity engine: UnityEngine.UI.Selectable (takes the press; its looks are not drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		[SerializeField]
		private bool m_Interactable = true;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public virtual bool IsInteractable()
		{
			return m_Interactable;
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
		}
	}
}
