using System;

/// <summary>
/// A range of two floats.
/// </summary>
[Serializable]
public struct FloatPair
{
	public float Left;
	public float Right;

	public FloatPair(float _left, float _right)
	{
		Left = _left;
		Right = _right;
	}
}
