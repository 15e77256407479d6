/*
 * Port delivery slot with three looks: pending shows the amount and icon, Complete adds a check
 * mark, and Done hides the contents behind a top that fades in. The button reports both the index
 * and the item itself.
 */
using Mimenia.SDK.GUI;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIPortOrderItem : GUIItem
{
    [SerializeField]
	private Button button;
	[SerializeField]
	private Text label;
	[SerializeField]
	private Image icon;
	[SerializeField]
	private Image box;
	[SerializeField]
	private Image top;
	[SerializeField]
	private Image list;
	[SerializeField]
	private TweenAlpha topAlphaTweener;
	[SerializeField]
	private TweenScale checkMarkScaleTweener;
	Action<int, UIPortOrderItem> onClick;
	
	public bool done;
	
	void Awake()
	{
	    button.onClick.AddListener (() => {
			if (onClick != null)
				onClick (index, this);
		});

		checkMarkScaleTweener.duration = 0.2f;
		checkMarkScaleTweener.method = UITweener.Method.BounceIn;

		topAlphaTweener.duration = 0.2f;
	}

    public void Set (bool active, bool opened = false, bool highlighted = false, Sprite icon = null, int amount = 1, Action<int, UIPortOrderItem> onClick = null)
	{
		// An inactive slot is hidden and keeps its old icon and callback.
		if (!active)
		{
			gameObject.SetActive(false);
			return;
		}
		gameObject.SetActive(true);

		label.text = amount.ToString();		
		
		if (opened) {
			Complete ();
		} else {

			// A slot that is already done stays done: it reapplies that look and returns before
			// the icon and onClick are updated.
			if (done) {
				Done ();
				return;
			}
			this.done = false;
			this.label.enabled = true; 
			this.list.enabled = true; 
			this.icon.enabled = true;
			this.topAlphaTweener.PlayReverse ();
			this.checkMarkScaleTweener.PlayReverse ();
        }

		this.icon.sprite = icon;
		this.onClick = onClick;
	}
	
	public void Complete () {
		this.label.enabled = true; 
		this.list.enabled = true; 
		this.icon.enabled = true; 
		this.topAlphaTweener.PlayReverse ();
		this.checkMarkScaleTweener.PlayForward ();
	}

	/// <summary>
	/// Sets the public done flag that Set checks, so later Set calls without opened keep this look.
	/// </summary>
	public void Done () {
		this.done = true;
		this.topAlphaTweener.PlayForward ();
		this.checkMarkScaleTweener.PlayReverse ();
		this.label.enabled = false; 
		this.list.enabled = false; 
		this.icon.enabled = false; 
	}
	
	public void Highlight () {
	}
}
