/*
 * Quest task tile with three looks. While the task is active and the player is short, it shows the
 * shortage in red with a gem price to buy the rest. Once the stock is enough, it moves the task to
 * the load step. Tasks that are loading or done show a full green count with a load button or a
 * tick. Both button clicks go through the payment layer and then call the refresh callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Mimenia.SDK;


public class LoadItemPrefab : BuyItemPrefab
{
	[SerializeField]
	protected UnityEngine.UI.Button loadItemButton;

	OtherQuestTask myQuest;

	/// <summary>
	/// Setter only: true shows the tick and hides the load button, false does the reverse, and the
	/// buy panel is hidden either way.
	/// </summary>
	public virtual bool LoadedItem
	{
		set
		{
			loadItemButton.gameObject.SetActive(!value);
			okImage.enabled = value;
			buyItemButton.transform.parent.gameObject.SetActive(false);
		}
	}


	protected override void CheckEnough()
	{
		if (myQuest.State != OtherQuestState.active)
		{
			countText.color = GoodColor;
			countText.text = myItem.Count + "/" + myItem.Count;
			LoadedItem = myQuest.State == OtherQuestState.done;
			return;
		}
		
		int count = (int) myItem.Count;
		int have = Player.Current.Items.ItemCount(myItem.id);
		bool enough = count <= have;
		
		// Having enough moves the task to sbLoad, so the recursive call takes the non-active
		// branch above; it therefore recurses at most once.
		if (enough)
		{
			myQuest.Quest.SetTaskLoad(myQuest);
			CheckEnough();
			return;
		}
		
		buyItemButton.transform.parent.gameObject.SetActive(true);
		loadItemButton.gameObject.SetActive(false);
		okImage.enabled = false;
		countText.color = BadColor;
		countText.text = have + "/" + count;
		// The price covers only the missing part: needing 10 and owning 7 prices an item with
		// count 3.
		gemPrice = Payment.GetHardPrice(new Mimenia.SDK.Items.Item(myItem.id, count - have));
		price.text = gemPrice.ToString();
	}

	protected virtual void LoadItemClick()
	{
		myQuest.Quest.SetTaskDone(myQuest);
	}

	protected virtual void BuyItemClick()
	{
		myQuest.Quest.SetTaskLoad(myQuest);
	}

	public virtual void Init(OtherQuestTask quest, Action refresh)
	{
		myQuest = quest;
		myItem = quest.Item;
		image.sprite = quest.Item.Data.icon;
		CheckEnough();
		// Old listeners are removed first, so a reused tile does not fire handlers left from an
		// earlier quest.
		buyItemButton.onClick.RemoveAllListeners();
		loadItemButton.onClick.RemoveAllListeners();
		buyItemButton.onClick.AddListener(() =>
		{
			Payment.PurchaseShortage(new List<Mimenia.SDK.Items.Item>{myItem}, () =>
			{
				BuyItemClick();
				refresh.Execute();
			},
			null, null, "Quest: " + quest.Item.name);
		});
		loadItemButton.onClick.AddListener(() => 
		{
			Payment.Pay(myItem, () =>
			{
				LoadItemClick();
				refresh.Execute();
			}, null, null, "Payment.Pay");
		});
	}
}
