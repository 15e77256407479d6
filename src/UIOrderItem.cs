/*
 * Order list entry: Set switches between an active look (name, rewards and a ready check mark) and
 * an inactive look, and stores the click callback. The button reports this item's index through
 * that callback.
 */
using Mimenia.SDK.GUI;
using Mimenia.SDK.Quests;
using System;
using UnityEngine;
using UnityEngine.UI;


public class UIOrderItem : GUIItem {
	
	public delegate void EventHandler ();

	[SerializeField]
	private GameObject activeFold;
	[SerializeField]
	private GameObject inactiveFold;
	[SerializeField]
	private Text name;
	[SerializeField]
	private Button button;
	[SerializeField]
	private Text[] rewardLabels;

	[SerializeField]
	private Image[] rewardIcons;
    [SerializeField]
    private GameObject checkMark;
	Action<int> onClick;
	
	void Awake() {
	    button.onClick.AddListener (() => {
			if (onClick != null)
				onClick (index);
		});
	}

    public void Set(bool active, string name = "Quest", QuestReward[] rewards = null, Action<int> onClick = null, bool ready = false)
    {		
		activeFold.SetActive (active);
		inactiveFold.SetActive (!active);
		// Inactive entries keep whatever name and rewards they had, but onClick is always
		// replaced, so passing null disables clicks.
		if (active) {
			this.name.text = name;
            GUIManager.SetupRewardList (rewardLabels, rewardIcons, rewards);
            checkMark.SetActive(ready);

        }
		this.onClick = onClick;
	}
	
	public void SetAnimation (bool active) {
		Animator anim = this.GetComponentInChildren<Animator> ();
		// Without an Animator in the children, the call does nothing.
		if (anim == null)
			return;
		if (active) {
			anim.SetTrigger ("Active");
		} else {
			anim.SetTrigger ("Normal");
		}
	}
}
