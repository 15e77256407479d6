using UnityEngine;

/// <summary>
/// The road editing panel; while it is shown, a tap on the window backdrop goes to the map.
/// </summary>
public class UIRoadEditInterface : MonoBehaviour
{
	public static UIRoadEditInterface Instance;

	private void Awake()
	{
		Instance = this;
	}
}
