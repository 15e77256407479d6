// Stand-in of the Unity engine: delivers pointer events as UnityEngine.EventSystems.EventSystem does, for the host.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	// Unity finds the object under the pointer by a raycast; here the host names it. The pointer
	// position is the object's own screen point. Handlers on inactive objects or disabled
	// behaviours get nothing, and an exception in one handler is logged and the others still run.
	public static class EventSystemStandIn
	{
		// A press and release on target: OnPointerDown, OnPointerUp and OnPointerClick. Returns
		// false when target is inactive or nothing on it or its parents takes the press.
		public static bool Click(GameObject target)
		{
			PointerEventData data = Press(target);
			if (data == null || data.pointerPress == null)
				return false;
			Release(target, data, true);
			return true;
		}

		// A press on target, a drag to the screen point "to" and a release there (no click).
		// Returns false when nothing on target or its parents takes the drag.
		public static bool Drag(GameObject target, Vector2 to)
		{
			PointerEventData data = Press(target);
			if (data == null)
				return false;
			// The pointer is pressed on target and is at "to" once the drag has begun.
			Input.s_MousePosition = data.position;
			GameObject drag = Handler<IDragHandler>(target);
			data.position = to;
			if (drag != null)
			{
				Execute<IBeginDragHandler>(drag, h => h.OnBeginDrag(data));
				Input.s_MousePosition = to;
				Execute<IDragHandler>(drag, h => h.OnDrag(data));
			}
			Release(target, data, false);
			if (drag != null)
				Execute<IEndDragHandler>(drag, h => h.OnEndDrag(data));
			return drag != null;
		}

		// The pointer comes onto target (enter) or leaves it: sent to target and every parent.
		public static void Hover(GameObject target, bool enter)
		{
			if (target == null || (enter && !target.activeInHierarchy))
				return;
			PointerEventData data = NewData(target);
			for (Transform t = target.transform; t != null; t = t.parent)
			{
				if (enter)
					Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
				else
					Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
			}
		}

		// The press goes to the first object up from target that handles pointer down; without
		// one, the first that handles a click becomes the pressed object.
		private static PointerEventData Press(GameObject target)
		{
			if (target == null || !target.activeInHierarchy)
				return null;
			PointerEventData data = NewData(target);
			data.pressPosition = data.position;
			GameObject down = Handler<IPointerDownHandler>(target);
			if (down != null)
				Execute<IPointerDownHandler>(down, h => h.OnPointerDown(data));
			data.pointerPress = down != null ? down : Handler<IPointerClickHandler>(target);
			return data;
		}

		// The click goes to the pressed object only if it is still the click handler under the pointer.
		private static void Release(GameObject target, PointerEventData data, bool click)
		{
			GameObject press = data.pointerPress;
			if (press != null)
				Execute<IPointerUpHandler>(press, h => h.OnPointerUp(data));
			if (click && press != null && Handler<IPointerClickHandler>(target) == press)
				Execute<IPointerClickHandler>(press, h => h.OnPointerClick(data));
			data.pointerPress = null;
		}

		private static PointerEventData NewData(GameObject target)
		{
			Canvas canvas = target.transform.GetComponentInParent<Canvas>();
			PointerEventData data = new PointerEventData();
			data.position = RectTransformUtility.WorldToScreenPoint(canvas != null ? canvas.worldCamera : null, target.transform.position);
			for (Transform t = target.transform; t != null; t = t.parent)
				data.hovered.Add(t.gameObject);
			return data;
		}

		private static GameObject Handler<T>(GameObject target) where T : class, IEventSystemHandler
		{
			for (Transform t = target.transform; t != null; t = t.parent)
			{
				if (Handlers<T>(t.gameObject).Count > 0)
					return t.gameObject;
			}
			return null;
		}

		private static List<T> Handlers<T>(GameObject go) where T : class, IEventSystemHandler
		{
			List<T> handlers = new List<T>();
			foreach (T handler in go.transform.GetComponents<T>())
			{
				if (!(handler is Behaviour behaviour) || behaviour.isActiveAndEnabled)
					handlers.Add(handler);
			}
			return handlers;
		}

		private static void Execute<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
		{
			foreach (T handler in Handlers<T>(go))
			{
				try
				{
					call(handler);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
