using UnityEngine;

/// <summary>
/// Marks road tiles on the map; hidden when a map object is selected.
/// </summary>
public class RoadHighlight : MonoBehaviour
{
	public static RoadHighlight instance;

	public GameObject Highlight;

	private void Awake()
	{
		instance = this;
	}

	public void Hide()
	{
		if (Highlight != null)
			Highlight.SetActive(false);
	}
}
