// Stand-in of the Unity engine: GameObject, a named node holding components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_Destroying;
		internal bool m_IsPrefab;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type type in components)
				AddComponent(type);
		}

		internal GameObject(string name, bool asRoot, bool rectTransform = false)
		{
			this.name = name;
			Transform t = rectTransform ? new RectTransform() : new Transform();
			t.m_GameObject = this;
			m_Components.Add(t);
			if (asRoot)
				EngineHost.s_Roots.Add(t);
		}

		public GameObject gameObject => this;

		public Transform transform => (Transform)m_Components[0];

		/// <summary>
		/// Any int is stored here, unlike Unity, which accepts only layers 0 to 31 and logs an
		/// error otherwise.
		/// </summary>
		public int layer { get; set; }

		/// <summary>
		/// Any string is accepted here, unlike Unity, which throws a UnityException when the tag is
		/// not defined in the tag manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool activeSelf => m_ActiveSelf;

		public bool activeInHierarchy => ActiveInTree && !transform.root.m_GameObject.m_IsPrefab;

		internal bool ActiveInTree
		{
			get
			{
				Transform parent = transform.m_Parent;
				return m_ActiveSelf && (parent == null || parent.m_GameObject.ActiveInTree);
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
				return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was != activeInHierarchy)
				HierarchyActiveChanged(!was);
		}

		internal void HierarchyActiveChanged(bool nowActive)
		{
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.m_Destroyed)
					continue;
				if (nowActive)
				{
					if (activeInHierarchy)
						b.Wake();
				}
				else
				{
					b.RefreshLive();
					Scheduler.Stop(b, co => true);
				}
			}
			foreach (Transform child in transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf)
					child.m_GameObject.HierarchyActiveChanged(nowActive);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
				if (c is T found)
					return found;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			foreach (Component c in m_Components)
				if (c is T found)
					result.Add(found);
			return result.ToArray();
		}

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			GetComponentsInChildren(includeInactive, result, true);
			return result.Count > 0 ? result[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			GetComponentsInChildren(includeInactive, result, false);
			return result.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			GetComponentsInChildren(includeInactive, result, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> result = new List<Component>();
			Collect(type, includeInactive, result, false);
			return result.ToArray();
		}

		private void GetComponentsInChildren<T>(bool includeInactive, List<T> result, bool firstOnly)
		{
			List<Component> found = new List<Component>();
			Collect(typeof(T), includeInactive, found, firstOnly);
			foreach (Component c in found)
				result.Add((T)(object)c);
		}

		private bool Collect(Type type, bool includeInactive, List<Component> result, bool firstOnly)
		{
			if (!includeInactive && !ActiveInTree)
				return false;
			foreach (Component c in m_Components)
			{
				if (!type.IsInstanceOfType(c))
					continue;
				result.Add(c);
				if (firstOnly)
					return true;
			}
			foreach (Transform child in transform.m_Children)
				if (child.m_GameObject.Collect(type, includeInactive, result, firstOnly) && firstOnly)
					return true;
			return false;
		}

		public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.ActiveInTree)
					continue;
				Component c = t.m_GameObject.GetComponent(type);
				if (c != null)
					return c;
			}
			return null;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(transform is RectTransform))
					transform.ReplaceWith(new RectTransform());
				return componentType.IsInstanceOfType(transform) ? transform : null;
			}
			if (componentType.IsAbstract || componentType == typeof(MonoBehaviour) || !typeof(Component).IsAssignableFrom(componentType))
			{
				Debug.LogError("AddComponent: cannot add a component of type " + componentType);
				return null;
			}
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
					if (required != null && typeof(Component).IsAssignableFrom(required) && GetComponent(required) == null)
						AddComponent(required);
			Component component = AddComponentRaw(componentType);
			if (component is MonoBehaviour behaviour && activeInHierarchy)
				behaviour.Wake();
			return component;
		}

		internal Component AddComponentRaw(Type componentType)
		{
			Component component = (Component)Activator.CreateInstance(componentType, true);
			component.m_GameObject = this;
			m_Components.Add(component);
			if (component is MonoBehaviour behaviour)
			{
				Serialization.FillEmpty(behaviour, 0);
				EngineHost.s_Behaviours.Add(behaviour);
			}
			return component;
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_Components.ToArray())
			{
				if (c is MonoBehaviour && !c.m_Destroyed && Messages.Find(c.GetType(), methodName) != null)
				{
					received = true;
					Messages.Call(c, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}
}
