using UnityEngine;

/// <summary>
/// Scales an object through a row of key scales spread evenly over the tween's duration. Keys are
/// relative to the base scale taken without its signs, so a key with a negative x mirrors.
/// </summary>
public class TweenScaleMulti : UITweener
{
	public Vector3 baseScale = Vector3.one;
	public Vector3[] keys = new Vector3[0];

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = Evaluate(baseScale, keys, factor);
	}

	public static TweenScaleMulti Begin(GameObject go, float duration, Vector3 baseScale, params Vector3[] keys)
	{
		var tween = Begin<TweenScaleMulti>(go, duration);
		tween.baseScale = baseScale;
		tween.keys = keys;
		return tween;
	}

	internal static Vector3 Evaluate(Vector3 _baseScale, Vector3[] _keys, float _factor)
	{
		var size = new Vector3(Mathf.Abs(_baseScale.x), Mathf.Abs(_baseScale.y), Mathf.Abs(_baseScale.z));
		if (_keys.Length == 0)
			return size;
		if (_keys.Length == 1)
			return Vector3.Scale(size, _keys[0]);
		float position = Mathf.Clamp01(_factor) * (_keys.Length - 1);
		int index = Mathf.Min((int)position, _keys.Length - 2);
		return Vector3.Scale(size, Vector3.Lerp(_keys[index], _keys[index + 1], position - index));
	}
}
