/*
 * The airplane's order board, opened by a tap on the board. One row per order of the board quest manager, with the
 * items it asks for, its rewards and a check mark when the player has them; a refused order is inactive until it is
 * replaced. A chosen order is sent by paying its items while the plane is at the airfield: the plane flies them out
 * and its return brings the reward to the safe, where it is collected. A chosen order can be refused, and a refused
 * one replaced at once for gems.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Serializable;
using UnityEngine;
using UnityEngine.UI;

public class UIBoardInterface : WindowBase
{
	[SerializeField] private GUIList orders;
	[SerializeField] private Button closeButton;
	[SerializeField] private Button sendButton;
	[SerializeField] private Button rejectButton;
	[SerializeField] private Button speedUpButton;
	[SerializeField] private Text speedUpPriceText;
	[SerializeField] private Button collectButton;

	private QuestManagerBoard manager;
	private int selected;

	private QuestInfo Selected
	{
		get { return manager.ActiveQuests.Get(selected, null); }
	}

	public override void OnOpen()
	{
		manager = Player.Current.GetComponent<QuestManagerBoard>();
		closeButton.onClick.AddListener(() => Close());
		sendButton.onClick.AddListener(Send);
		rejectButton.onClick.AddListener(() => manager.tryReject(Selected));
		speedUpButton.onClick.AddListener(SpeedUp);
		collectButton.onClick.AddListener(() => manager.DropPendingReward());
		manager.OnUpdate += Refresh;
		manager.OnReady += Refresh;
		manager.OnGotReward += Refresh;
		manager.OnCollect += Refresh;
		Refresh();
	}

	public override void OnClose()
	{
		closeButton.onClick.RemoveAllListeners();
		sendButton.onClick.RemoveAllListeners();
		rejectButton.onClick.RemoveAllListeners();
		speedUpButton.onClick.RemoveAllListeners();
		collectButton.onClick.RemoveAllListeners();
		manager.OnUpdate -= Refresh;
		manager.OnReady -= Refresh;
		manager.OnGotReward -= Refresh;
		manager.OnCollect -= Refresh;
	}

	private void Select(int _index)
	{
		selected = _index;
		Refresh();
	}

	private void Refresh()
	{
		orders.Clear();
		for (int i = 0; i < manager.ActiveQuests.Count; i++)
		{
			var quest = manager.ActiveQuests[i];
			var names = new List<string>();
			foreach (var task in quest.tasks)
				names.Add(ItemDatabase.instance[task.itemID].name + " " + task.itemCount);
			var row = (UIOrderItem)orders.getElement(i);
			row.name = "order" + i;
			row.Set(quest.time <= 0, string.Join(", ", names), quest.rewards.ToArray(), Select, Player.Current.Items.CanRemoveItems(Needs(quest)));
		}

		var chosen = Selected;
		bool waiting = chosen != null && chosen.time > 0;
		sendButton.gameObject.SetActive(chosen != null && !waiting && manager.isReady);
		rejectButton.gameObject.SetActive(chosen != null && !waiting);
		speedUpButton.gameObject.SetActive(waiting);
		speedUpPriceText.text = waiting ? GamePricing.SpeedUpPrice(QuestType.Board, chosen.time).ToString() : string.Empty;
		collectButton.gameObject.SetActive(manager.pendingReward.Count > 0 && manager.isReady);
	}

	private static List<Item> Needs(QuestInfo _quest)
	{
		var items = new List<Item>();
		foreach (var task in _quest.tasks)
			items.Add((Item)task);
		return items;
	}

	private void Send()
	{
		var quest = Selected;
		Payment.Pay(Needs(quest), () =>
		{
			Airplane.instance.Send(manager.OnTransportArrive);
			manager.complete(quest);
		}, null, null, "Quest: Board");
	}

	private void SpeedUp()
	{
		var quest = Selected;
		Payment.Pay(new Item(Player.Current.Items.Gems.id, GamePricing.SpeedUpPrice(QuestType.Board, quest.time)),
			() => manager.SpeedUpQuest(quest, selected), null, null, "SpeedUp Board");
	}
}
