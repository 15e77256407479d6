/*
 * Static easing curves sharing the EaseFunction signature, so a caller can pick one by delegate
 * and swap curves freely.
 */
using UnityEngine;

/// <summary>
/// Easing curves: each maps value (0..1) to a point between start and end.
/// </summary>
public static class Easing
{
	public delegate float EaseFunction(float start, float end, float value);

	public static float linear(float start, float end, float value)
	{
		return Mathf.Lerp(start, end, value);
	}

	public static float easeInOutBack(float start, float end, float value)
	{
		float s = 1.70158f * 1.525f;
		end -= start;
		// Doubling value splits progress into halves: below 1 the ease-in half runs, then value-2
		// maps the rest onto -1..0, ending exactly at end when value is 1.
		value /= 0.5f;
		if (value < 1)
			return end * 0.5f * (value * value * ((s + 1) * value - s)) + start;
		value -= 2;
		return end * 0.5f * (value * value * ((s + 1) * value + s) + 2) + start;
	}

	public static float easeInOutCirc(float start, float end, float value)
	{
		end -= start;
		value /= 0.5f;
		if (value < 1)
			return -end * 0.5f * (Mathf.Sqrt(1 - value * value) - 1) + start;
		value -= 2;
		return end * 0.5f * (Mathf.Sqrt(1 - value * value) + 1) + start;
	}

	public static float easeInOutExpo(float start, float end, float value)
	{
		end -= start;
		value /= 0.5f;
		if (value < 1)
			return end * 0.5f * Mathf.Pow(2, 10 * (value - 1)) + start;
		value--;
		return end * 0.5f * (-Mathf.Pow(2, -10 * value) + 2) + start;
	}
}
