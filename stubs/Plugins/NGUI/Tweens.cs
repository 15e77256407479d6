// Stand-in for NGUI's TweenScale, TweenAlpha and TweenColor, applied to the Transform, CanvasGroup, uGUI
// Graphic or SpriteRenderer on the tween's own GameObject.
using UnityEngine;
using UnityEngine.UI;

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = tween.value;
		tween.to = scale;
		return tween;
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Vector3.Lerp(from, to, factor);
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		float alpha = Mathf.Lerp(from, to, factor);
		CanvasGroup group = GetComponent<CanvasGroup>();
		Graphic graphic = GetComponent<Graphic>();
		SpriteRenderer sprite = GetComponent<SpriteRenderer>();
		if (group != null)
			group.alpha = alpha;
		else if (graphic != null)
		{
			Color color = graphic.color;
			color.a = alpha;
			graphic.color = color;
		}
		else if (sprite != null)
		{
			Color color = sprite.color;
			color.a = alpha;
			sprite.color = color;
		}
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color value
	{
		get
		{
			Graphic graphic = GetComponent<Graphic>();
			SpriteRenderer sprite = GetComponent<SpriteRenderer>();
			return graphic != null ? graphic.color : sprite != null ? sprite.color : Color.white;
		}
		set
		{
			Graphic graphic = GetComponent<Graphic>();
			SpriteRenderer sprite = GetComponent<SpriteRenderer>();
			if (graphic != null)
				graphic.color = value;
			else if (sprite != null)
				sprite.color = value;
		}
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tween = Begin<TweenColor>(go, duration);
		tween.from = tween.value;
		tween.to = color;
		return tween;
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Color.Lerp(from, to, factor);
	}
}
