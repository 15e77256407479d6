// Stand-in of the Unity engine: UnityEngine.EventSystems.BaseEventData.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
	}
}
