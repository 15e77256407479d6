/*
 * The port's order window, opened by a tap on the port. A port not yet repaired asks for its repair first. While the
 * steamship is moored, its crates are shown (each named after the item it asks for) and a crate is filled by paying
 * its items; while it is away, the window shows when it comes back and calls it at once for gems. The open window
 * refreshes when the ship moors and after a paid summon.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Serializable;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;

public class UIPortInterface : WindowBase
{
	private const int CrateCount = 9;

	[SerializeField] private GUIList crates;
	[SerializeField] private Button closeButton;
	[SerializeField] private Button summonButton;
	[SerializeField] private Text summonPriceText;
	[SerializeField] private Text timeText;

	private QuestManagerBoat manager;

	public override bool Open(EntityBase _entity)
	{
		manager = Player.Current.GetComponent<QuestManagerBoat>();
		if (!manager.IsRepaired)
		{
			UIRepairBoatInterface.Show(manager.RepairItems, () => manager.TryRepair());
			return false;
		}
		return base.Open(_entity);
	}

	public override void OnOpen()
	{
		closeButton.onClick.AddListener(() => Close());
		summonButton.onClick.AddListener(Summon);
		manager.OnUpdate += Refresh;
		Boat.instance.onReturn += Refresh;
		Refresh();
	}

	public override void OnClose()
	{
		closeButton.onClick.RemoveAllListeners();
		summonButton.onClick.RemoveAllListeners();
		manager.OnUpdate -= Refresh;
		Boat.instance.onReturn -= Refresh;
	}

	private int SummonPrice
	{
		get { return GamePricing.SpeedUpPrice(QuestType.Boat, -manager.currentTimer); }
	}

	private void Refresh()
	{
		bool ready = manager.isReady, away = manager.currentTimer < 0;
		summonButton.gameObject.SetActive(away);
		summonPriceText.text = SummonPrice.ToString();
		timeText.text = away ? Clocks.SecToTime(-manager.currentTimer - Clocks.time) : string.Empty;
		for (int i = 0; i < CrateCount; i++)
		{
			var quest = ready ? manager.ActiveQuests.Get(i, null) : null;
			var crate = (UIPortOrderItem)crates.getElement(i);
			bool active = quest != null && quest.tasks.Count > 0;
			crate.Set(active, active && quest.state == QuestState.Complete, false, active ? ItemDatabase.instance[quest.tasks[0].itemID].icon : null, active ? quest.tasks[0].itemCount : 0, Load);
			crate.name = "crate" + i + (active ? " " + ItemDatabase.instance[quest.tasks[0].itemID].name : string.Empty);
		}
	}

	private void Load(int _index, UIPortOrderItem _crate)
	{
		var quest = manager.ActiveQuests.Get(_index, null);
		if (quest == null || quest.state == QuestState.Complete || !manager.isReady)
			return;
		var items = new System.Collections.Generic.List<Item>();
		foreach (var task in quest.tasks)
			items.Add((Item)task);
		Payment.Pay(items, () => manager.complete(quest), null, null, "Quest: Boat");
	}

	private void Summon()
	{
		Payment.Pay(new Item(Player.Current.Items.Gems.id, SummonPrice), () => { manager.SummonBoatNow(); Refresh(); }, null, null, "SpeedUp Boat");
	}
}
