/*
 * The trader's window, opened by a tap on the trader's vehicle. It lists the trader's goods of the day (count and
 * price; a tap buys one lot) and the player's goods the trader takes (count and what they fetch; a tap sells them).
 * The money for sold goods comes with the vehicle: it is taken with the reward button once the trader is back, and
 * the trip can be cut short for gems.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;

public class UITraderInterface : WindowBase
{
	[SerializeField] private GUIList goods;
	[SerializeField] private GUIList sale;
	[SerializeField] private Button closeButton;
	[SerializeField] private Button rewardButton;
	[SerializeField] private Text rewardText;
	[SerializeField] private Button speedUpButton;
	[SerializeField] private Text speedUpPriceText;

	private Trader trader;

	public override void OnOpen()
	{
		trader = Trader.Current;
		closeButton.onClick.AddListener(() => Close());
		rewardButton.onClick.AddListener(TakeReward);
		speedUpButton.onClick.AddListener(SpeedUp);
		Player.Current.Items.ItemsUpdatedEvent += OnItems;
		trader.OnAvailable += Refresh;
		Refresh();
	}

	public override void OnClose()
	{
		closeButton.onClick.RemoveAllListeners();
		rewardButton.onClick.RemoveAllListeners();
		speedUpButton.onClick.RemoveAllListeners();
		Player.Current.Items.ItemsUpdatedEvent -= OnItems;
		trader.OnAvailable -= Refresh;
	}

	private void OnItems(int _id, int _count)
	{
		Refresh();
	}

	private int SpeedUpPrice
	{
		get { return GamePricing.SpeedUpPrice(Clocks.time + (long)(trader.NextAvailable - DateTime.Now).TotalSeconds); }
	}

	private void Refresh()
	{
		goods.Clear();
		for (int i = 0; i < trader.Items.Count; i++)
		{
			var item = trader.Items[i];
			Row(goods, i, item, item.IsBought ? "-" : item.Count + " / " + trader.GetBuyPrice(item).Count, () =>
			{
				if (!item.IsBought)
					trader.Buy(item);
			});
		}

		sale.Clear();
		int count = 0;
		foreach (ItemData data in ItemDatabase.instance.entries)
		{
			var item = new Item(data, Mathf.Min(Player.Current.Items.ItemCount(data.id), trader.GetMaxBuyCount(data)));
			if (item.Count > 0)
				Row(sale, count++, item, item.Count + " / " + trader.GetSellPrice(item).Count, () => trader.Sell(new List<Item> { item }));
		}

		int reward = 0;
		foreach (var item in trader.Reward)
			reward += (int)item.Count;
		rewardButton.gameObject.SetActive(trader.IsPendingReward && trader.IsAvailable);
		rewardText.text = reward.ToString();
		speedUpButton.gameObject.SetActive(trader.NextAvailable > DateTime.Now);
		speedUpPriceText.text = SpeedUpPrice.ToString();
	}

	private void Row(GUIList _list, int _index, Item _item, string _text, UnityEngine.Events.UnityAction _onClick)
	{
		var row = (ItemPrefab)_list.getElement(_index);
		row.name = _item.Data.name;
		row.Init(_item.id, _text);
		var button = row.GetComponent<Button>();
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(_onClick);
		button.onClick.AddListener(Refresh);
	}

	private void TakeReward()
	{
		foreach (var item in new List<Item>(trader.Reward))
			trader.GetReward(item);
		Refresh();
	}

	private void SpeedUp()
	{
		Payment.Pay(new Item(Player.Current.Items.Gems.id, SpeedUpPrice), () =>
		{
			trader.SpeedUp();
			Refresh();
		}, null, null, "SpeedUp Trader");
	}
}
