// Stand-in of the Unity engine: UnityEngine.Camera, an orthographic view for screen/world conversions (nothing drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		private static readonly List<Camera> cameras = new List<Camera>();

		public Camera()
		{
			cameras.Add(this);
		}

		// As in Unity, the first enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				cameras.RemoveAll(c => c == null);
				return cameras.Find(c => c.isActiveAndEnabled && c.gameObject.tag == "MainCamera");
			}
		}

		// Half the view's height in world units; the width follows the screen's aspect.
		public float orthographicSize { get; set; } = 5f;

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformPoint(position);
			float halfWidth = orthographicSize * Screen.width / Screen.height;
			return new Vector3((local.x / halfWidth + 1f) * 0.5f * Screen.width, (local.y / orthographicSize + 1f) * 0.5f * Screen.height, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float halfWidth = orthographicSize * Screen.width / Screen.height;
			return transform.TransformPoint(new Vector3((position.x / Screen.width * 2f - 1f) * halfWidth, (position.y / Screen.height * 2f - 1f) * orthographicSize, position.z));
		}
	}
}
