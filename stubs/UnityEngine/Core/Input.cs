// Stand-in of the Unity engine: Input, with values set by the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		Alpha7 = 55,
		Alpha8 = 56,
		Alpha9 = 57,
		A = 97,
		B = 98,
		C = 99,
		D = 100,
		E = 101,
		F = 102,
		G = 103,
		H = 104,
		I = 105,
		J = 106,
		K = 107,
		L = 108,
		M = 109,
		N = 110,
		O = 111,
		P = 112,
		Q = 113,
		R = 114,
		S = 115,
		T = 116,
		U = 117,
		V = 118,
		W = 119,
		X = 120,
		Y = 121,
		Z = 122
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
		internal static Vector3 s_MousePosition;
		internal static bool s_MouseButton;

		public static Vector3 mousePosition => s_MousePosition;

		public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);

		/// <summary>
		/// Only button 0 is tracked; Unity also reports buttons 1 and 2, which always read false
		/// here.
		/// </summary>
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
