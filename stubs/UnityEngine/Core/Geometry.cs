// Stand-in of the Unity engine: Rect, Bounds and Matrix4x4.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public Vector2 size => new Vector2(width, height);

		public Vector2 min => new Vector2(x, y);

		public override string ToString() => string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
	}

	[Serializable]
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			extents = size * 0.5f;
		}

		public Vector3 size
		{
			get { return extents * 2f; }
			set { extents = value * 0.5f; }
		}

		public override string ToString() => string.Format("Center: {0}, Extents: {1}", center, extents);
	}

	/// <summary>
	/// Only three axis columns are kept, with no translation or projection part, unlike Unity's
	/// full 4x4 matrix.
	/// </summary>
	public struct Matrix4x4
	{
		private readonly Vector3 m_X;
		private readonly Vector3 m_Y;
		private readonly Vector3 m_Z;

		internal Matrix4x4(Vector3 x, Vector3 y, Vector3 z)
		{
			m_X = x;
			m_Y = y;
			m_Z = z;
		}

		public Vector3 MultiplyVector(Vector3 v) => m_X * v.x + m_Y * v.y + m_Z * v.z;
	}
}
