// Stand-in of the Unity engine: UnityEngine.Shader (a name only; nothing is drawn).
namespace UnityEngine
{
	public sealed class Shader : Object
	{
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}
}
