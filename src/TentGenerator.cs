/*
 * Builds a tent from sprite quads sized in whole cells, then animates its drop, an idle wobble and
 * a burst-open that scatters the pieces and calls the owner's Build. Setting Size rebuilds the
 * hierarchy: a billboard object with a flattened depth scale, holding Trans3D, which carries the
 * sides, top, ribbons and a ShadowBox copy. OnEnable hooks the ITent events of the entity found
 * through EntityView. A true confirm plays the drop, and the final click starts the opening once.
 * Regenerate must have run before any animation, since they all use Trans3D, Insides and Parts.
 */
using Candlelight;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TentGenerator : MonoBehaviour
{
	public interface ITent
	{
		event Action<bool> OnConfirm;
		event Action OnFinalClick;
		void Build();
	}

	/// <summary>
	/// Distance each ribbon part is moved toward the main camera, along its forward axis, after it
	/// is placed.
	/// </summary>
	private const float RibbonFWD = 1;
	/// <summary>
	/// Ray angles spread over this many degrees, starting at -50.
	/// </summary>
	private const float range = 100;
	/// <summary>
	/// Jitter in degrees added to each ray angle; also scales the shine's spin rate.
	/// </summary>
	private const float random = 30;

	/// <summary>
	/// The attribute ties this field to Size, so editing it goes through the setter's rounding and
	/// rebuild.
	/// </summary>
	[SerializeField, PropertyBackingField(typeof(TentGenerator), "Size"), Tooltip("Размер тента в клетках")] private Vector3 size;
	[Header("Tent")]
	public Sprite TentUp;
	public Sprite TentSide;
	public Sprite TentShadow;
	public GameObject ShadowBox;

	[Header("Ribbon")]
	public Sprite RibbonUp;
	public Sprite RibbonSide;
	public Sprite RibbonMain;

	[Header("Misc")]
	public SpriteRenderer Shine;
	public SpriteRenderer ShinePart;
	public SpriteRenderer BoomEffect;
	public ParticleSystem DustEffect;
	/// <summary>
	/// Trans is the parts holder while Regenerate runs and the billboard parent afterwards; Trans3D
	/// then keeps the holder.
	/// </summary>
	Transform Trans, Trans3D, Insides;
	/// <summary>
	/// Every quad made by MakePart, ribbons included; all of them are flung out when the tent
	/// opens.
	/// </summary>
	List<Transform> Parts;
	SpriteRenderer[] RibbonParts;
	public Vector3 Size
	{
		get
		{
			return size;
		}
		set
		{
			// x and z are rounded up to whole cells and kept at least 1, e.g. (2.3, 1.5, 0)
			// becomes (3, 1.5, 1); y is left as given.
			value.x = Mathf.Max(Mathf.Ceil(value.x), 1);
			value.z = Mathf.Max(1, Mathf.Ceil(value.z));
			size = value;
			Regenerate();
		}
	}

	ITent owner;
	/// <summary>
	/// True only between idle actions, so the opening can wait for a pose to finish.
	/// </summary>
	bool isOpening, waitAnimationFinished = true;
	/// <summary>
	/// Coroutines are started and stopped by name so StopCoroutine(string) can reach them; does
	/// nothing before Regenerate fills RibbonParts.
	/// </summary>
	public bool RibbonVisible
	{
		set
		{
			if (RibbonParts == null) return;
			foreach (var part in RibbonParts)
				part.gameObject.SetActive(value);
			if (value)
			{
				StartCoroutine("animateRibbon");
				StartCoroutine("animateIdle");
			}
			else
			{
				StopCoroutine("animateRibbon");
				StopCoroutine("animateIdle");
			}
		}
	}

	/// <summary>
	/// Without an EntityView or an ITent entity, owner stays null and no events are hooked.
	/// </summary>
	void OnEnable()
	{
		var view = GetComponent<EntityView>();
		if (view == null) return;

		owner = view.Entity as ITent;
		if (owner == null) return;

		owner.OnConfirm += OnConfirm;
		owner.OnFinalClick += AnimateOpen;
	}
	void OnDisable()
	{
		if (owner == null) return;

		owner.OnConfirm -= OnConfirm;
		owner.OnFinalClick -= AnimateOpen;
	}
	void OnConfirm(bool _b)
	{
		if (_b)
			StartCoroutine(animatePut());
	}
	/// <summary>
	/// Drop offset is 0.5*(0.8 - ((t-0.38)*1.497)^3): at t=0 about 0.49 up, at t=1 about 0; time
	/// runs three times real speed, so roughly a third of a second.
	/// </summary>
	IEnumerator animatePut()
	{
		var init = Trans3D.localPosition;
		var time = 0F;
		while (time < 1)
		{
			Trans3D.localPosition = init + Vector3.up * (0.8F - Mathf.Pow((-0.38F + time) * 1.497F, 3)) * .5F;
			time += Time.deltaTime * 3;
			yield return null;
		}
		DustEffect.Play();
		GameCamera.SetCameraShake(1000, true, 0.3f);
		Trans3D.localPosition = init;

		Trans3D.localScale = Vector3.one;
		TweenScaleMulti.Begin(Trans3D.gameObject, 0.5F, Vector3.one, new Vector3(1.3F, 0.6F, 1.3F), new Vector3(0.9F, 1.2F, 0.9F), Vector3.one);
	}
	IEnumerator animateRibbon()
	{
		var time = 0F;
		while (time < 1)
		{
			var clr = Color.white;
			clr.a = time;
			foreach (var part in RibbonParts)
				part.color = clr;

			time += Time.deltaTime;
			yield return null;
		}
		foreach (var part in RibbonParts)
			part.color = Color.white;
	}
	/// <summary>
	/// posMid is captured once, so drifting poses stay near the spot the loop started from.
	/// </summary>
	IEnumerator animateIdle()
	{
		var posMid = Trans3D.localPosition;

		while (true)
		{
			waitAnimationFinished = false;
			// Int Range excludes the upper bound.
			var actionType = UnityEngine.Random.Range(1, 3);
			switch (actionType)
			{
			case 0:
				var posCurrent = Trans3D.localPosition;
				var time = 0F;
				TweenScaleMulti.Begin(Trans3D.gameObject, 1, Vector3.one, Vector3.one, new Vector3(1.03f, 0.99f, 1.03f), Vector3.one);
				var posTarget = posMid + Vector3.one.RandomXZ(-0.1F, 0.1F);
				while (time <= 1)
				{
					Trans3D.localPosition = Vector3.Lerp(posCurrent, posTarget, time);
					time += Time.deltaTime;
					yield return null;
				}
				break;
			case 1:
				TweenScaleMulti.Begin(Trans3D.gameObject, 1, Vector3.one, Vector3.one, new Vector3(0.98f, 1.1f, 0.98f),
					new Vector3(0.97f, 1.12f, 0.97f), new Vector3(1.02f, 0.93f, 1.02f), Vector3.one);
				break;
			// Crouch, wait for that tween, hop while stretching, then land with a squash and wait
			// for it before the pause.
			case 2:
				var twn = TweenScaleMulti.Begin(Trans3D.gameObject, 0.15f, Vector3.one, Vector3.one, new Vector3(1.05f, .95f, 1.05f));
				while (twn.enabled)
					yield return null;
				TweenScaleMulti.Begin(Trans3D.gameObject, 0.3f, Vector3.one, new Vector3(1.05f, .95f, 1.05f), new Vector3(0.9f, 1.15f, 0.9f), new Vector3(0.95f, 1.1f, 0.95f));
				time = 0f;
				var pos = Trans3D.localPosition;
				while (time <= 1)
				{
					// sin(time*PI) rises 0 to 1 and back to 0; the 1.5 step makes the hop last
					// about 0.67 seconds.
					Trans3D.localPosition = pos + Vector3.up * Mathf.Sin(time * Mathf.PI) * 0.8F;
					time += Time.deltaTime * 1.5f;
					yield return null;
				}
				Trans3D.localPosition = pos;
				twn = TweenScaleMulti.Begin(Trans3D.gameObject, 0.6f, Vector3.one, new Vector3(1.05f, .95f, 1.05f), new Vector3(1.09f, .88f, 1.09f), new Vector3(0.98f, 1.05f, 0.98f), Vector3.one);
				while (twn.enabled)
					yield return null;
				break;
			}
			waitAnimationFinished = true;
			yield return new WaitForSeconds(UnityEngine.Random.Range(2F, 4F));
		}
	}
	void AnimateOpen()
	{
		// isOpening is never reset, so the sequence runs at most once per instance.
		if (isOpening) return;
		isOpening = true;
		StartCoroutine(animateOpen());
	}
	IEnumerator animateOpen()
	{
		while (!waitAnimationFinished) yield return null;
		StopCoroutine("animateIdle");
		var shine = Shine.transform;
		var material = Insides.GetComponent<MeshRenderer>().material;
		var rays = new SpriteRenderer[3];
		var values = new List<float>(rays.Length);
		// With three rays the step is 100/2 = 50, so base angles are 50, 0 and -50, each shifted
		// by up to ±30.
		for (int i = rays.Length - 1; i >= 0; i--)
			values.Add(-50 + i * (range / (rays.Length - 1)) + UnityEngine.Random.Range(-random, random));

		for (int i = rays.Length - 1; i >= 0; i--)
		{
			var inst = GameObject.Instantiate(ShinePart.gameObject).GetComponent<SpriteRenderer>();
			inst.transform.SetParent(transform, false);
			inst.transform.localPosition = Vector3.zero;
			Billboard.ApplyBillboardRotation(inst.transform, GameCamera.instance.camera, false, false);
			// Each ray takes a random remaining angle, removed so no two rays share one.
			var vi = UnityEngine.Random.Range(0, values.Count);
			inst.transform.Rotate(0, 0, values[vi]);
			values.RemoveAt(vi);
			inst.color = Color.black;
			inst.gameObject.SetActive(true);
			rays[i] = inst;
		}

		var initColor = material.color;
		for (float time = 0; time <= 1; time += Time.deltaTime * 1)
		{
			// Pow 0.2 makes the swell nearly full early on, e.g. 0.5^0.2 is about 0.87.
			Trans3D.localScale = Vector3.one + new Vector3(0.2F, 0.4F, 0.2F) * Mathf.Pow(time, 0.2F);
			material.color = Color.Lerp(initColor, Color.white, time);
			for (int i = rays.Length - 1; i >= 0; i--)
			{
				// Ray i starts at time i/4 and reaches full at (i+1)/4, then grows 0.1 per unit
				// past 1; y scale falls from 15 at frac 0 to 3 at frac 1, so each ray widens from
				// a thin spike.
				var frac = time * (rays.Length + 1) - i;
				frac = Mathf.Min(1, frac) + (Mathf.Max(frac, 1) - 1) * 0.1f;
				rays[i].color = Color.Lerp(Color.black, Color.white, frac);
				rays[i].transform.localScale = new Vector3(frac * 2, 3 / (Mathf.Min(1, frac) * 0.8F + 0.2F), 1);
			}
			yield return null;
		}
		for (int i = rays.Length - 1; i >= 0; i--)
		{
			Destroy(rays[i].gameObject);
		}

		// Clears the flattened billboard scale before parts are unparented with their world pose
		// kept.
		Trans.localScale = Vector3.one;
		foreach (var part in Parts)
		{
			part.SetParent(null);
			var particle = part.gameObject.AddComponent<ObjectParticle>();
			particle.Life = UnityEngine.Random.Range(1.3F, 2);
			particle.AngleSpeed = Vector3.one.RandomXYZ(-270, 270);
			var dir = part.position - Trans.position;
			// Speed points outward from the billboard centre, scaled by 4, plus a fixed upward
			// kick of 9.
			particle.Speed = 4 * dir + Vector3.up * 9;
			particle.Gravity = Vector3.down * 10;
		}
		GameCamera.SetCameraShake(3000, true, 0.1f);
		// Detaches this object before Build, then removes the inner box.
		transform.SetParent(null);
		owner.Build();
		Destroy(Insides.gameObject);

		var boomTrans = BoomEffect.transform;
		BoomEffect.gameObject.SetActive(true);
		Shine.gameObject.SetActive(true);

		DustEffect.Play();

		// Runs from 1 to PI, about 2.14 seconds: boom grows as log2(sqrt(t-1)+1)*10, from 0 to
		// about 13; its alpha stays at least 1 until t=1.5 and reaches 0 at t=2; shine peaks at 4
		// at PI/2.
		for (float time = 1; time <= Mathf.PI; time += Time.deltaTime * 1)
		{
			boomTrans.localScale = Vector3.one * Mathf.Log(Mathf.Sqrt(time - 1) + 1, 2) * 10;
			BoomEffect.color = new Color(1, 1, 1, 2F - (time - 1) * 2);
			shine.localScale = Vector3.one * Mathf.Sin(time) * 4;
			shine.Rotate(new Vector3(0, 0, Time.deltaTime) * random, Space.Self);
			yield return null;
		}
		// The object is only destroyed after the dust has finished.
		while (DustEffect.isPlaying)
			yield return null;

		Destroy(gameObject);
	}

	void Regenerate()
	{
		// Shine is moved out first so destroying the old hierarchy does not take it along; after
		// the first build Trans is the billboard, so the whole previous tree goes.
		Shine.transform.SetParent(null, false);
		if (Trans != null)
			DestroyImmediate(Trans.gameObject);
		var holder = new GameObject("holder");
		Trans = holder.transform;

		Parts = new List<Transform>();
		Insides = MakeInsides();

		// Side quads run along x on the z=Size.z face and along z on the x=Size.x face.
		for (int x = 0; x < Size.x; x++)
			MakeSideRight(x, Size.z, TentSide);
		for (int z = 0; z < Size.z; z++)
			MakeSideLeft(Size.x, z, TentSide);
		MakeTop(TentUp);
		RibbonParts = new SpriteRenderer[5];

		// Two ribbon sides at the middle of those faces, two strips across the top and a
		// billboarded centre piece, slightly raised so they sit above the tent quads.
		var t = MakePart(RibbonSide, Size.x * 0.5F, Size.z + 0.05F);
		t.Rotate(0, 180, 0);
		t.localScale = new Vector3(1, size.y + 0.1F, 1);
		t.Translate(-Camera.main.transform.forward * RibbonFWD, Space.World);
		RibbonParts[0] = t.GetComponent<SpriteRenderer>();
		t = MakePart(RibbonSide, Size.x + 0.05F, Size.z * 0.5F);
		t.Rotate(0, 90, 0);
		t.localScale = new Vector3(1, size.y + 0.1F, 1);
		t.Translate(-Camera.main.transform.forward * RibbonFWD, Space.World);
		RibbonParts[1] = t.GetComponent<SpriteRenderer>();
		t = MakePart(RibbonUp, Size.x * 0.5F, Size.z);
		t.Translate(0, size.y + 0.1F, 0);
		t.Rotate(90, 180, 0);
		t.localScale = new Vector3(1, size.z * 0.5F, 1);
		t.Translate(-Camera.main.transform.forward * RibbonFWD, Space.World);
		RibbonParts[2] = t.GetComponent<SpriteRenderer>();
		t = MakePart(RibbonUp, Size.x, Size.z * 0.5F);
		t.Translate(0, size.y + 0.1F, 0);
		t.Rotate(-90, 90, 0);
		t.localScale = new Vector3(1, size.x * 0.5F, 1);
		t.Translate(-Camera.main.transform.forward * RibbonFWD, Space.World);
		RibbonParts[3] = t.GetComponent<SpriteRenderer>();
		t = MakePart(RibbonMain, Size.x * 0.5F, Size.z * 0.5F);
		t.Translate(0, size.y + 0.15F, 0);
		t.Translate(-Camera.main.transform.forward * RibbonFWD * 1, Space.World);
		t.gameObject.AddComponent<Billboard>();
		RibbonParts[4] = t.GetComponent<SpriteRenderer>();

		Shine.transform.SetParent(Trans, false);

		// The holder has no parent yet, so this is a world position that puts the footprint's
		// centre on this object; reparenting keeps it.
		Trans.localPosition = transform.position + new Vector3(-size.x * 0.5F, 0, -size.z * 0.5F);
		var billboard = new GameObject("BBoard");
		billboard.AddComponent<Billboard>();
		billboard.transform.SetParent(transform, false);
		billboard.transform.localPosition = Vector3.zero;
		Trans.SetParent(billboard.transform, true);
		// Depth is squashed to 0.35.
		billboard.transform.localScale = new Vector3(1, 1, 0.35f);
		
		Trans3D = Trans;
		Trans = billboard.transform;

		// Ribbons start hidden, which also stops any idle loop.
		RibbonVisible = false;
	}

	/// <summary>
	/// Parents under Trans as it is at call time, at local (x, 0, y), and registers the quad in
	/// Parts.
	/// </summary>
	Transform MakePart(Sprite _sprite, float _x, float _y)
	{
		var holder = new GameObject("part");
		var trans = holder.transform;
		var sprite = holder.AddComponent<SpriteRenderer>();
		sprite.sprite = _sprite;
		sprite.material = Materials.Get(MaterialType.Sprite);

		trans.SetParent(Trans, false);
		trans.localPosition = new Vector3(_x, 0, _y);

		Parts.Add(trans);
		return trans;
	}
	/// <summary>
	/// Moved half a cell along z and turned to face one of the two opposite directions, height set
	/// to size.y.
	/// </summary>
	Transform MakeSideLeft(float _x, float _y, Sprite _image)
	{
		var trans = MakePart(_image, _x, _y);
		trans.Translate(0, 0, 0.5F);
		trans.Rotate(0, Choose(90F, 270F), 0);
		trans.localScale = new Vector3(1, size.y, 1);

		return trans;
	}
	/// <summary>
	/// Moved half a cell along x, turned 0 or 180 degrees, height set to size.y.
	/// </summary>
	Transform MakeSideRight(float _x, float _y, Sprite _image)
	{
		var trans = MakePart(_image, _x, _y);
		trans.Translate(0.5F, 0, 0);
		trans.Rotate(0, Choose(0F, 180F), 0);
		trans.localScale = new Vector3(1, size.y, 1);

		return trans;
	}
	/// <summary>
	/// Single-cell top tile raised just over size.y with a random quarter turn.
	/// </summary>
	Transform MakeTop(float _x, float _y, Sprite _image)
	{
		var trans = MakePart(_image, _x, _y);
		trans.Translate(0.5F, size.y + 0.051F, 0.5F);
		trans.Rotate(90, Choose<float>(0, 90, 180, 270), 0);

		return trans;
	}
	/// <summary>
	/// One quad covering the whole footprint, centred and raised just above size.y.
	/// </summary>
	Transform MakeTop(Sprite _image)
	{
		var trans = MakePart(_image, size.x * 0.5F, Size.z * 0.5F);
		trans.Translate(0, size.y + 0.051F, 0);
		trans.Rotate(90, Choose(0F, 180F), 0);
		trans.localScale = new Vector3(Size.x, Size.z, 1);
		return trans;
	}
	/// <summary>
	/// Shadow quad laid flat at the origin, slightly raised, scaled by Size.
	/// </summary>
	void MakeBottom()
	{
		var trans = MakePart(TentShadow, 0, 0);
		trans.Translate(0, 0.05F, 0);
		trans.Rotate(90, 0, 0);
		trans.localScale = Size;
	}
	/// <summary>
	/// Box centred in the tent and shrunk 0.1 on x and z and 0.25 on y, so it stays inside the
	/// faces.
	/// </summary>
	Transform MakeInsides()
	{
		var insiders = GameObject.Instantiate(ShadowBox).transform;
		insiders.SetParent(Trans, false);
		insiders.localPosition = size * 0.5F;
		insiders.localScale = size - new Vector3(0.1F, 0.25F, 0.1F);
		return insiders;
	}
	/// <summary>
	/// Uniform pick; an empty array would fail when indexed.
	/// </summary>
	T Choose<T>(params T[] _values)
	{
		int index = UnityEngine.Random.Range(0, _values.Length);
		return _values[index];
	}
}
