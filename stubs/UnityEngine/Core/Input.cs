// Stand-in of the Unity engine: Input, with values set by the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Alpha0 = 48,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		U = 117,
		Z = 122
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
		internal static Vector3 s_MousePosition;
		internal static bool s_MouseButton;

		public static Vector3 mousePosition => s_MousePosition;

		public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);

		public static bool GetMouseButton(int button) => button == 0 && s_MouseButton;

		internal static void EndFrame() => s_KeysDown.Clear();

		internal static void Reset()
		{
			s_KeysDown.Clear();
			s_MousePosition = Vector3.zero;
			s_MouseButton = false;
		}
	}
}
