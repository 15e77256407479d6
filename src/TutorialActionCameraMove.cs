/*
 * Points the camera at the first entity target or, if there is none, at the first non-null UI
 * target that is not a RectTransform. It either shows that spot once or follows it when Follow is
 * set, then applies Zoom. It completes in every case.
 */
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialActionCameraMove: TutorialAction
{
	public const string Name = "Camera/Move";
	public const string Description = "Двигает камеру к цели.";

	public GameCamera.ZoomLevel Zoom;
	public bool Follow;

	protected override void Begin()
	{
		if (Owner.Targets.Count > 0)
		{
			if (!Follow)
				GameCamera.instance.Show(Owner.Targets[0].ViewObjectWorldPosition);
			else
				GameCamera.instance.Follow(Owner.Targets[0].ViewObjectTransform);
			GameCamera.instance.Zoom(Zoom);
			Complete();
		}
		else if (Owner.UITargets.Count > 0 && Owner.UITargets[0] != null && !(Owner.UITargets[0].transform is RectTransform))
		{
			if (!Follow)
				GameCamera.instance.Show(Owner.UITargets[0].transform.position);
			else
				GameCamera.instance.Follow(Owner.UITargets[0].transform);
			GameCamera.instance.Zoom(Zoom);
			Complete();
		}
		else Complete();
	}
}
