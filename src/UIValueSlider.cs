/*
 * Animates a bar and its count/max label toward a new target. Assigning Value cancels any running
 * animation and starts a coroutine that waits for the frame's end. It then moves the count every
 * 0.015 s along a straight line to the target and finally calls the overridable AnimationFinish.
 * SetWithoutAnimation jumps straight to a count and maximum.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIValueSlider : MonoBehaviour
{
	const float UPDATE_DELTA_TIME = 0.015f;

	[SerializeField]
	private Text countText;
	[SerializeField]
	private ExpSlider slider;

	protected int newval;
	protected int cCount;
	protected int maxValue;

	protected virtual void AnimationFinish()
	{
		StopAllCoroutines();
	}

	public virtual int Value {
		get {
			return cCount;
		}
		set {
			newval = value;
			StopAllCoroutines ();
			StartCoroutine (UpdateAnimation());
		}
	}

	public void SetWithoutAnimation(int newCount, int maxValue)
	{
		this.maxValue = maxValue;
		cCount = newCount;
		slider.value = (float)cCount / maxValue;
		countText.text =  cCount + "/" + maxValue;
	}

	private float AnimationDurationByCount(int countToUpdate)
	{
		// Example: a change of 250 gets 0.15 s, about ten steps; 5000 gets 0.25 s and 20000 gets
		// 0.5 s.
		if (countToUpdate < 1000)
			return 0.15f;

		if (countToUpdate < 10000)
			return 0.25f;
			
		return 0.5f;
	}

	IEnumerator UpdateAnimation()
	{
		float progress = 0;
		float startValue = cCount;
		float endValue = newval;
		float duration = AnimationDurationByCount(Mathf.Abs(cCount - newval));

		// for new items indicator
		yield return new WaitForEndOfFrame();

		while (progress <= 1f) {
			progress += UPDATE_DELTA_TIME / duration;
			cCount = (int)Mathf.Lerp (startValue, endValue, progress);
			cCount = cCount < 0 ? 0 : cCount;
			slider.value = (float)cCount / maxValue;
			countText.text =  cCount + "/" + maxValue;
			yield return new WaitForSeconds(UPDATE_DELTA_TIME);
		}

		AnimationFinish();
	}
}
