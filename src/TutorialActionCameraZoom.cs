/*
 * Sets the camera zoom to the chosen level, Normal by default, and completes at once.
 */
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialActionCameraZoom: TutorialAction
{
	public const string Name = "Camera/Zoom";
	public GameCamera.ZoomLevel Zoom = GameCamera.ZoomLevel.Normal;
	protected override void Begin()
	{
		GameCamera.instance.Zoom(Zoom);
		Complete();
	}
}
