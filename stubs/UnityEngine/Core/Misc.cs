// Stand-in of the Unity engine: AnimationCurve, Gizmos (draws nothing) and UnityException.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

		/// <summary>
		/// Before the first key and after the last, the end values are held; the curve wrap modes
		/// that Unity offers are not modelled.
		/// </summary>
		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0)
				return 0f;
			if (time <= keys[0].time)
				return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (time > b.time)
					continue;
				float dt = b.time - a.time;
				if (dt <= 0f)
					return b.value;
				float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
				return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
					+ (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
			}
			return keys[keys.Length - 1].value;
		}
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message)
		{
		}
	}
}

namespace UnityEngine.SceneManagement
{
	internal static class SceneManagementPlaceholder
	{
	}
}
