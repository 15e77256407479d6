/*
 * Shows an item icon with an owned-over-needed count, coloured green when the player has enough
 * and red when short. Pressing the icon makes it pop with a two-stage scale tween. Pointer up does
 * nothing here, so subclasses override it to react to the release.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickableItemPrefab : ItemPrefab, IPointerUpHandler, IPointerDownHandler
{
	[SerializeField]
	protected TweenScale iconScaleTweener;
	protected int myId;
	protected bool showHint;

	public int ItemId
	{
		get
		{
			return myId;
		}
	}

	/// <summary>
	/// Grows the icon from 1 to 1.4 over 0.15 s, then the finish callback plays a second step from
	/// 1.4 down to 1.2 and clears itself so the tween does not repeat.
	/// </summary>
	protected void MaximazeIcon()
	{
		iconScaleTweener.method = UITweener.Method.EaseInOut;
		iconScaleTweener.from = Vector3.one;
		iconScaleTweener.to = Vector3.one * 1.4f;
		iconScaleTweener.duration = 0.15f;
		iconScaleTweener.onFinished = new List<EventDelegate>()
		{
			new EventDelegate(delegate
			{
				iconScaleTweener.from = Vector3.one * 1.4f;
				iconScaleTweener.to = Vector3.one * 1.2f;
				iconScaleTweener.PlayForward();
				iconScaleTweener.onFinished = null;
			})
		};
		iconScaleTweener.ResetToBeginning();
		iconScaleTweener.PlayForward();
	}

	protected void MinIcon()
	{
		image.transform.localScale = Vector3.one;
	}

	public virtual void Init(int id, int count, int need)
	{
		this.myId = id;
		this.showHint = true;
		this.image.sprite = ItemDatabase.instance[id].icon;
		this.countText.text = string.Format("{0}/{1}", count, need);
		// Example: owning 3 of 5 shows "3/5" in BadColor, while owning 5 of 5 shows it in
		// GoodColor.
		if (count >= need)
		{
			this.countText.color = ItemPrefab.GoodColor;
		}
		else
		{
			this.countText.color = ItemPrefab.BadColor;
		}
	}

	public virtual void OnPointerDown(PointerEventData eventData)
	{
		MaximazeIcon();
	}

	public virtual void OnPointerUp(PointerEventData eventData)
	{
	}
}
