// Stand-in of the Unity engine: UnityEngine.RectTransformUtility. Without a camera (an overlay
// canvas) world and screen coordinates are the same; UI planes are taken to face the camera.
namespace UnityEngine
{
	public sealed class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			Vector3 point = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
			Vector3 forward = cam == null ? Vector3.forward : cam.transform.forward;
			worldPoint = point + forward * Vector3.Dot(rect.position - point, forward);
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 worldPoint);
			localPoint = rect.InverseTransformPoint(worldPoint);
			return true;
		}
	}
}
