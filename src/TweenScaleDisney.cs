using UnityEngine;

/// <summary>
/// An endless squash and stretch: loops through key scales like TweenScaleMulti until stopped.
/// </summary>
public class TweenScaleDisney : UITweener
{
	public Vector3 baseScale = Vector3.one;
	public Vector3[] keys = new Vector3[0];

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = TweenScaleMulti.Evaluate(baseScale, keys, factor);
	}

	protected override void Update()
	{
		base.Update();
		if (enabled)
			return;
		ResetToBeginning();
		PlayForward();
	}

	public static void Begin(GameObject go, float duration, Vector3 baseScale, Vector3[] keys)
	{
		var tween = Begin<TweenScaleDisney>(go, duration);
		tween.baseScale = baseScale;
		tween.keys = keys;
	}

	/// <summary>
	/// Stops the loop and puts the object back to its first key.
	/// </summary>
	public static void Stop(GameObject go)
	{
		var tween = go.GetComponent<TweenScaleDisney>();
		if (tween == null)
			return;
		tween.enabled = false;
		go.transform.localScale = TweenScaleMulti.Evaluate(tween.baseScale, tween.keys, 0f);
	}
}
