// Stand-in of the Unity engine: UnityEngine.Network and ConnectionTesterStatus.
namespace UnityEngine
{
	public enum ConnectionTesterStatus
	{
		Error = -2,
		Undetermined = -1
	}

	public sealed class Network
	{
		// Unity's NAT test against its facilitator is not made; the answer stays Undetermined, as
		// Unity's is while a test runs.
		public static ConnectionTesterStatus TestConnection(bool forceTest)
		{
			return ConnectionTesterStatus.Undetermined;
		}
	}
}
