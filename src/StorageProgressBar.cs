/*
 * Shows how full storage is as a bar, whose width is maxWidth times a progress held between 0 and
 * 1, plus a current/capacity label. Awake starts the bar empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class StorageProgressBar : MonoBehaviour {
	[SerializeField] private Text count;

	[SerializeField] private RectTransform rectTransform;
	public float yourHeight;
	public float maxWidth;

	private float mProgress;

	public float progress
	{
		get { return mProgress; }
		set
		{
			// Values outside 0 to 1 are clamped, so 150 of 100 gives a full bar while the label
			// still reads 150/100.
			mProgress = value > 1 ? 1 : value < 0 ? 0 : value;
			rectTransform.sizeDelta = new Vector2(maxWidth * mProgress, yourHeight);
		}
	}

	void Awake () {
		rectTransform.sizeDelta = new Vector2(0.0f, yourHeight);
	}

	public void calcProgress(int current, int capacity) {
		progress = Mathf.Clamp(0.0f, (float) current / capacity, 1.0f);
		count.text = current + "/" + capacity;
	}
}
