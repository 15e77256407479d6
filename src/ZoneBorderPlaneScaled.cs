/*
 * Moves the RectTransform to _min and sizes it to the x and z distances from _min to _max.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ZoneBorderPlaneScaled : ZoneBorderPlane
{
	public Image Img;

	public override void SetSize(Vector3 _min, Vector3 _max)
	{
		RectTransform rectTransform = (RectTransform)base.transform;
		rectTransform.position = _min;
		Vector3 size = _max - _min;
		rectTransform.sizeDelta = new Vector2(size.x, size.z);
	}
}
