// Stand-in of the Unity engine: UnityEngine.UI.ScrollRect (takes drags; the content is not moved).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		[SerializeField]
		private bool m_Inertia = true;

		[SerializeField]
		private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		public bool inertia
		{
			get { return m_Inertia; }
			set { m_Inertia = value; }
		}

		public ScrollRectEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Unity moves the content and raises onValueChanged here; this stub does neither.
		/// </summary>
		public virtual void OnDrag(PointerEventData eventData)
		{
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
		}
	}
}
