// Stand-in of the Unity engine: Transform and RectTransform, the object hierarchy with local and world placement.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public class Transform : Component
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		internal Transform()
		{
		}

		public Vector3 localPosition { get; set; }

		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Vector3 localScale { get; set; } = Vector3.one;

		public Vector3 position
		{
			get { return m_Parent != null ? m_Parent.TransformPoint(localPosition) : localPosition; }
			set { localPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return m_Parent != null ? m_Parent.rotation * localRotation : localRotation; }
			set { localRotation = m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value; }
		}

		/// <summary>
		/// lossyScale here is the component-wise product of local scales and ignores parent
		/// rotation, unlike Unity, which derives it from the whole world matrix, so the two differ
		/// under rotated parents.
		/// </summary>
		public Vector3 lossyScale => m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, localScale) : localScale;

		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 right => rotation * Vector3.right;

		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				Vector3 origin = InverseTransformPoint(Vector3.zero);
				return new Matrix4x4(InverseTransformPoint(Vector3.right) - origin, InverseTransformPoint(Vector3.up) - origin, InverseTransformPoint(Vector3.forward) - origin);
			}
		}

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public Transform root => m_Parent != null ? m_Parent.root : this;

		public int childCount => m_Children.Count;

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count)
				throw new UnityException("Transform child out of bounds");
			return m_Children[index];
		}

		public Transform Find(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				current = current.m_Children.Find(c => c.name == part);
				if (current == null)
					return null;
			}
			return current;
		}

		internal bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
				if (t == parent)
					return true;
			return false;
		}

		public void SetParent(Transform parent) => SetParent(parent, true);

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent != null && parent.IsChildOf(this))
			{
				Debug.LogError("SetParent: the new parent is a child of " + name);
				return;
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			bool wasActive = m_GameObject.activeInHierarchy;
			Siblings.Remove(this);
			m_Parent = parent;
			Siblings.Add(this);
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				localScale = parent != null ? Divide(worldScale, parent.lossyScale) : worldScale;
			}
			BroadcastParentChanged();
			if (wasActive != m_GameObject.activeInHierarchy)
				m_GameObject.HierarchyActiveChanged(!wasActive);
		}

		internal void Attach(Transform parent)
		{
			m_Parent = parent;
			Siblings.Add(this);
		}

		private void BroadcastParentChanged()
		{
			foreach (Component c in m_GameObject.m_Components.ToArray())
				if (c is MonoBehaviour b && b.m_Awoken && !b.m_Destroyed)
					Messages.Call(b, "OnTransformParentChanged");
			foreach (Transform child in m_Children.ToArray())
				child.BroadcastParentChanged();
		}

		internal List<Transform> Siblings => m_Parent != null ? m_Parent.m_Children : EngineHost.s_Roots;

		public int GetSiblingIndex() => Siblings.IndexOf(this);

		public void SetSiblingIndex(int index)
		{
			List<Transform> siblings = Siblings;
			siblings.Remove(this);
			siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
		}

		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = localRotation * Vector3.Scale(localScale, point) + localPosition;
			return m_Parent != null ? m_Parent.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			if (m_Parent != null)
				point = m_Parent.InverseTransformPoint(point);
			return Divide(Quaternion.Inverse(localRotation) * (point - localPosition), localScale);
		}

		public void Translate(Vector3 translation) => Translate(translation, Space.Self);

		public void Translate(Vector3 translation, Space relativeTo) => position += relativeTo == Space.World ? translation : rotation * translation;

		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);

		public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

		public void Rotate(Vector3 eulers, Space relativeTo) => Rotate(Quaternion.Euler(eulers), relativeTo);

		public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);

		public void Rotate(Vector3 axis, float angle) => Rotate(Quaternion.AngleAxis(angle, axis), Space.Self);

		private void Rotate(Quaternion q, Space relativeTo)
		{
			if (relativeTo == Space.Self)
				localRotation = localRotation * q;
			else
				rotation = q * rotation;
		}

		internal virtual void CopyFrom(Transform source)
		{
			localPosition = source.localPosition;
			localRotation = source.localRotation;
			localScale = source.localScale;
		}

		internal void ReplaceWith(Transform replacement)
		{
			replacement.m_GameObject = m_GameObject;
			replacement.CopyFrom(this);
			replacement.m_Parent = m_Parent;
			List<Transform> siblings = Siblings;
			int index = siblings.IndexOf(this);
			if (index >= 0)
				siblings[index] = replacement;
			replacement.m_Children.AddRange(m_Children);
			foreach (Transform child in m_Children)
				child.m_Parent = replacement;
			m_Children.Clear();
			m_GameObject.m_Components[0] = replacement;
			m_Destroyed = true;
		}

		private static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);
	}

	public sealed class RectTransform : Transform
	{
		internal RectTransform()
		{
		}

		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

		/// <summary>
		/// anchoredPosition here reads and writes the local position directly, with no anchors;
		/// Unity measures it from the anchor reference point, so the two agree only when that point
		/// lies on the parent's pivot.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		/// <summary>
		/// The rect size here is sizeDelta itself, which Unity gives only when the anchors meet at
		/// one point.
		/// </summary>
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

		internal override void CopyFrom(Transform source)
		{
			base.CopyFrom(source);
			if (source is RectTransform rt)
			{
				sizeDelta = rt.sizeDelta;
				pivot = rt.pivot;
			}
		}
	}
}
