// Stand-in for NGUI's UITweener and EventDelegate: a tween advanced in Update that calls its onFinished
// callbacks when it reaches its end.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	private readonly Callback callback;

	public EventDelegate(Callback call)
	{
		callback = call;
	}

	public void Execute()
	{
		if (callback != null)
			callback();
	}
}

/// <summary>
/// Plays while enabled: forward from 0 to 1 or in reverse from 1 to 0 over duration seconds (after delay), then
/// disables itself and runs onFinished. A subclass applies the eased factor in OnUpdate.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseInOut,
		BounceIn
	}

	public Method method = Method.Linear;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private float factor;
	private float direction = 1f;
	private float delayLeft;

	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
			tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.factor = 0f;
		tween.PlayForward();
		return tween;
	}

	public void PlayForward()
	{
		Play(1f);
	}

	public void PlayReverse()
	{
		Play(-1f);
	}

	public void ResetToBeginning()
	{
		factor = direction > 0f ? 0f : 1f;
		delayLeft = delay;
		Sample(factor, false);
	}

	private void Play(float playDirection)
	{
		direction = playDirection;
		delayLeft = delay;
		enabled = true;
	}

	protected virtual void Update()
	{
		if (delayLeft > 0f)
		{
			delayLeft -= Time.deltaTime;
			return;
		}
		factor += direction * (duration > 0f ? Time.deltaTime / duration : 1f);
		bool finished = direction > 0f ? factor >= 1f : factor <= 0f;
		factor = Mathf.Clamp01(factor);
		Sample(factor, finished);
		if (!finished)
			return;

		enabled = false;
		if (onFinished != null)
			foreach (EventDelegate callback in onFinished.ToArray())
				callback.Execute();
	}

	private void Sample(float f, bool isFinished)
	{
		switch (method)
		{
			case Method.EaseInOut:
				f -= Mathf.Sin(f * 2f * Mathf.PI) / (2f * Mathf.PI);
				break;
			case Method.BounceIn:
				f = 1f - BounceOut(1f - f);
				break;
		}
		OnUpdate(f, isFinished);
	}

	private static float BounceOut(float f)
	{
		if (f < 1f / 2.75f)
			return 7.5625f * f * f;
		if (f < 2f / 2.75f)
		{
			f -= 1.5f / 2.75f;
			return 7.5625f * f * f + 0.75f;
		}
		if (f < 2.5f / 2.75f)
		{
			f -= 2.25f / 2.75f;
			return 7.5625f * f * f + 0.9375f;
		}
		f -= 2.625f / 2.75f;
		return 7.5625f * f * f + 0.984375f;
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}
