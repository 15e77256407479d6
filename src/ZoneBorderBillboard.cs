using System;
using UnityEngine;

public class ZoneBorderBillboard : ZoneBorderElement
{
	[SerializeField]
	private Variant[] Variants;

	public override float Init(Side _side)
	{
		Variant val = Variants.GetRandom(null);
		bool flag = val.RandomizeSide ? Choose(true, false) : (int)_side % 2 != 0;
		this.Trans.localScale = Vector3.one;
		this.Trans.Translate(Vector3.one.RandomXZ(-0.2f, 0.2f));
		this.Renderer.sprite = val.Sprite;
		Billboard.ApplyBillboardRotation(this.transform, Camera.main, flag, false);
		return UnityEngine.Random.Range(val.SizeMin, val.SizeMax);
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
