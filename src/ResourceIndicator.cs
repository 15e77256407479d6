using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A HUD counter. Flying resource particles aim at target; the shown number walks to the value
/// given by SetTargetValue in as many ValueTweenProgress steps as particles were sent, and the
/// counter pulses as they arrive.
/// </summary>
public class ResourceIndicator : MonoBehaviour
{
	public Transform target;

	[SerializeField]
	protected Text valueText;

	private int shownValue;
	private int targetValue;
	private int steps;
	private Vector3 baseScale = Vector3.one;

	protected virtual void Awake()
	{
		if (target == null)
			target = transform;
		baseScale = transform.localScale;
	}

	/// <summary>
	/// The walk starts from the number the text shows now.
	/// </summary>
	public void SetTargetValue(int _value, int _steps)
	{
		targetValue = _value;
		steps = Mathf.Max(1, _steps);
		if (valueText == null || !int.TryParse(valueText.text, out shownValue))
			shownValue = _value;
	}

	public void ValueTweenProgress()
	{
		if (steps > 0)
		{
			shownValue += (targetValue - shownValue) / steps;
			steps--;
		}
		if (steps == 0)
			shownValue = targetValue;
		if (valueText != null)
			valueText.text = shownValue.ToString();
		// A bar beside the counter (the exp bar) moves with it.
		UIValueSlider bar = GetComponent<UIValueSlider>();
		if (bar != null)
			bar.Value = shownValue;
	}

	public void Pulse()
	{
		TweenScaleMulti.Begin(gameObject, 0.15f, baseScale, Vector3.one, Vector3.one * 1.1f, Vector3.one);
	}

	public void FinalPulse()
	{
		FinalPulseAnimation(0.4f);
	}

	public void FinalPulseAnimation(float _duration)
	{
		TweenScaleMulti.Begin(gameObject, _duration, baseScale, Vector3.one, Vector3.one * 1.3f, Vector3.one * 0.9f, Vector3.one);
	}
}
