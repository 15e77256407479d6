// Stand-in of the Unity engine: Time, a virtual clock advanced by the host.
namespace UnityEngine
{
	public static class Time
	{
		internal static double s_Time;
		private static float s_DeltaTime;
		private static int s_FrameCount;

		public static float time => (float)s_Time;
		public static float deltaTime => s_DeltaTime;
		public static float timeSinceLevelLoad => (float)s_Time;
		public static int frameCount => s_FrameCount;

		internal static void Advance(float delta)
		{
			s_FrameCount++;
			s_DeltaTime = delta;
			s_Time += delta;
		}

		internal static void Reset()
		{
			s_Time = 0;
			s_DeltaTime = 0f;
			s_FrameCount = 0;
		}
	}
}
