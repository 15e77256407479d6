// Stand-in of the Unity engine: Random.
namespace UnityEngine
{
	public static class Random
	{
		private static readonly System.Random s_Random = new System.Random();

		public static float value => (float)s_Random.NextDouble();

		public static int Range(int min, int max) => min < max ? s_Random.Next(min, max) : min;

		/// <summary>
		/// max is never returned here; Unity's float Range includes it.
		/// </summary>
		public static float Range(float min, float max) => min + (float)s_Random.NextDouble() * (max - min);
	}
}
