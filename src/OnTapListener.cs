using System;
using UnityEngine;

/// <summary>
/// Passes a tap on its object (sent by the game camera) to a callback.
/// </summary>
public class OnTapListener : MonoBehaviour
{
	public Action onTap;

	private void OnTap()
	{
		onTap.Execute();
	}
}
