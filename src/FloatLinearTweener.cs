using System;
using UnityEngine;

/// <summary>
/// Moves value linearly from towards to (forward) or back towards from (reverse) at the speed of
/// that direction in units per second, hands every new value to onApplyValue, and calls onFinished
/// with the direction once the end is reached.
/// </summary>
public class FloatLinearTweener : MonoBehaviour
{
	public float from;
	public float to = 1f;
	public float value;
	public float forwardSpeed = 1f;
	public float reverseSpeed = 1f;
	public bool direction = true;

	public Action<float> onApplyValue;
	public Action<bool> onFinished;

	private bool playing;

	public void Set(float _value, float _from, float _to, float _forwardSpeed, float _reverseSpeed, Action<float> _onApplyValue, Action<bool> _onFinished = null)
	{
		value = _value;
		from = _from;
		to = _to;
		forwardSpeed = _forwardSpeed;
		reverseSpeed = _reverseSpeed;
		onApplyValue = _onApplyValue;
		onFinished = _onFinished;
	}

	public void PlayForward()
	{
		direction = true;
		playing = true;
	}

	public void PlayReverse()
	{
		direction = false;
		playing = true;
	}

	public void ResetToBeginning()
	{
		value = from;
		Apply();
	}

	private void Update()
	{
		if (!playing)
			return;
		float target = direction ? to : from;
		float step = (direction ? forwardSpeed : reverseSpeed) * Time.deltaTime;
		value = Mathf.Abs(target - value) <= step ? target : value + Mathf.Sign(target - value) * step;
		Apply();
		if (value != target)
			return;
		playing = false;
		if (onFinished != null)
			onFinished(direction);
	}

	private void Apply()
	{
		if (onApplyValue != null)
			onApplyValue(value);
	}
}
