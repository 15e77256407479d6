/*
 * Lays out a fence piece for a side and returns Gap.
 */
using UnityEngine;

public class ZoneBorderFence : ZoneBorderElement
{
	public Sprite FenceFront;
	public Sprite FenceBack;
	public float Gap = 1.5f;

	public override float Init(Side _side)
	{
		this.Renderer.sprite = (int) _side < 3 ? this.FenceBack : this.FenceFront;
		// Even sides turn 180° and shift half a gap along x; odd sides turn 90° and shift along z.
		this.Trans.localRotation = (int)_side % 2 == 0 ? Quaternion.Euler(0f, 180f, 0f) : Quaternion.Euler(0f, 90f, 0f);
		this.Trans.localPosition = (int)_side % 2 == 0 ? new Vector3(this.Gap * 0.5f, 0f, 0f) : new Vector3(0f, 0f, this.Gap * 0.5f);
		return this.Gap;
	}
}
