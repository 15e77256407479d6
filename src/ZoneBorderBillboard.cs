/*
 * Sets up a border element as a billboard sprite from a randomly chosen variant and returns a
 * random size between that variant's SizeMin and SizeMax.
 */
using System;
using UnityEngine;

public class ZoneBorderBillboard : ZoneBorderElement
{
	[SerializeField]
	private Variant[] Variants;

	public override float Init(Side _side)
	{
		Variant variant = Variants.GetRandom(null);
		// Without randomizing, BackRight and FrontLeft are flipped.
		bool flip = variant.RandomizeSide ? Choose(true, false) : (int)_side % 2 != 0;
		this.Trans.localScale = Vector3.one;
		this.Trans.Translate(Vector3.one.RandomXZ(-0.2f, 0.2f));
		this.Renderer.sprite = variant.Sprite;
		Billboard.ApplyBillboardRotation(this.transform, Camera.main, flip, false);
		return UnityEngine.Random.Range(variant.SizeMin, variant.SizeMax);
	}

	[Serializable]
	private class Variant
	{
		public Sprite Sprite;
		public bool RandomizeSide = true;
		public float SizeMin = 0.8f;
		public float SizeMax = 2f;
	}
}
