/*
 * Base for border pieces: Init lays a piece out for a side and returns a float, and Choose picks
 * one of its arguments through GetRandom.
 */
using UnityEngine;

public abstract class ZoneBorderElement : MonoBehaviour
{
	public enum Side
	{
		BackLeft,
		BackRight,
		FrontRight,
		FrontLeft
	}

	public enum Arrange
	{
		NotChanged,
		Stretch,
		Fit
	}

	[SerializeField]
	[HideInInspector]
	protected Transform Trans;

	[SerializeField]
	[HideInInspector]
	public SpriteRenderer Renderer;

	public Arrange ArrangeType;

	public abstract float Init(Side _side);

	/// <summary>
	/// Unity calls Reset in the editor, which fills the hidden fields.
	/// </summary>
	protected virtual void Reset()
	{
		this.Trans = base.transform;
		this.Renderer = base.GetComponentInChildren<SpriteRenderer>() ?? base.gameObject.AddComponent<SpriteRenderer>();
	}

	protected T Choose<T>(params T[] _values)
	{
		return _values.GetRandom(default(T));
	}
}
