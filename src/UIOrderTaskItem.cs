/*
 * One required ingredient in an order: shows the have/need count, colors it, and pops a check mark
 * when enough is available.
 */
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;

public class UIOrderTaskItem : ClickableItemPrefab 
{
	[SerializeField]
	private TweenScale checkMarkScaleTweener;

	private void Awake()
	{
		this.checkMarkScaleTweener.duration = 0.4f;
		this.checkMarkScaleTweener.method = UITweener.Method.Linear;
	}

    public void Set (int index, int id, int availableAmount, int requiredAmount, Sprite icon)
    {
		// The ingredient is done when available covers required; for example, 5 of 3 is done.
		// Check marks are staggered by index, so index 2 waits 0.35 s.
		bool done = availableAmount >= requiredAmount;
		this.myId = id;
		this.image.sprite = icon;
		this.countText.text = string.Format ("{0}/{1}", availableAmount, requiredAmount);
        this.countText.color = done ? ItemPrefab.GoodColor : ItemPrefab.BadColor;
		checkMarkScaleTweener.gameObject.SetActive (done);
		if (done) {
			checkMarkScaleTweener.delay = 0.15f + index * 0.1f;
			checkMarkScaleTweener.ResetToBeginning ();
			checkMarkScaleTweener.PlayForward ();
		}
        showHint = true;
    }
}
