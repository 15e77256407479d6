using System;
using System.Linq;

using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Serializable;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Xunit;

using static Game;

public partial class OrderTests
{
	private const string Station = "Players/Player/Entities/DeliveryStation";
	private const string Car = Station + "/car(Clone)";
	private const string Port = "Players/Player/Entities/Desk_ship";
	private const string Board = "Players/Player/Entities/Desk_plane";

	private static CBQuestManager Quests
	{
		get { return Player.Current.Quests; }
	}

	private static int Coins
	{
		get { return (int)Player.Current.Items.Coins.Count; }
	}

	private static bool Shown(string path)
	{
		var target = EngineHost.Find(path);
		return target != null && target.activeInHierarchy;
	}

	// A new game with the welcome tutorial played to its end.
	private static void StartGame()
	{
		Game.Start();
		Click("GUI/UITutorialInterface/nextButton");
		Click("GUI/UITutorialInterface/nextButton");
		Tap("Players/Player/Entities/WheatFarm");
		while (UITutorialInterface.IsOpen())
			Click("GUI/UITutorialInterface/nextButton");
		// The tutorial goes on when the exp bar has run to the new level.
		Game.Run(3f);
		while (UITutorialInterface.IsOpen())
			Click("GUI/UITutorialInterface/nextButton");
	}

	// The player has made what the order asks for.
	private static void Stock(OtherQuestInfo quest)
	{
		foreach (var task in quest.tasks)
			Player.Current.Items.AddItem(task.Item.id, (int)task.Item.Count);
	}

	private static int Gems
	{
		get { return (int)Player.Current.Items.Gems.Count; }
	}

	private static int CoinReward(QuestInfo quest)
	{
		return quest.rewards.Where(r => r.itemID == ItemDatabase.instance.basicCurrencyId).Sum(r => r.itemCount);
	}

	[Fact]
	public void PortIsRepairedThenTheSteamshipsCratesAreFilledAndPaidAndStayFilledOverAReload()
	{
		StartGame();
		int coins = Coins;
		Tap(Port);
		Click("GUI/UIRepairBoatInterface/upgradeButton");
		Assert.True(Player.Current.GetComponent<QuestManagerBoat>().IsRepaired);
		Assert.Equal(coins - 200, Coins);
		Game.Run(30);
		EngineHost.Quit();
		Game.Start(false);
		// The window opened while the steamship sails in shows its crates once it moors.
		Tap(Port);
		Game.Run(4);

		var port = Player.Current.GetComponent<QuestManagerBoat>();
		var crate = port.ActiveQuests[0];
		string path = "GUI/UIPortInterface/crates/crate0 " + ItemDatabase.instance[crate.tasks[0].itemID].name;
		Assert.Equal(crate.tasks[0].itemCount.ToString(), Text(path + "/label"));
		Player.Current.Items.AddItem(crate.tasks[0].itemID, crate.tasks[0].itemCount);
		coins = Coins;
		Click(path + "/button");
		Assert.Equal(QuestState.Complete, crate.state);
		Assert.Equal(coins + CoinReward(crate), Coins);

		EngineHost.Quit();
		Game.Start(false);
		Assert.Equal(QuestState.Complete, Player.Current.GetComponent<QuestManagerBoat>().ActiveQuests[0].state);

		// The last crate filled, the ship sails away; called back for gems, it moors again.
		Game.Run(4);
		Tap(Port);
		Action fillAll = () =>
		{
			var crates = Player.Current.GetComponent<QuestManagerBoat>().ActiveQuests.ToArray();
			for (int i = 0; i < crates.Length; i++)
				if (crates[i] != null && crates[i].tasks.Count > 0 && crates[i].state != QuestState.Complete)
				{
					foreach (var task in crates[i].tasks)
						Player.Current.Items.AddItem(task.itemID, task.itemCount);
					Click("GUI/UIPortInterface/crates/crate" + i + " " + ItemDatabase.instance[crates[i].tasks[0].itemID].name + "/button");
				}
		};
		fillAll();
		// It sails the whole route at its pace: 27 units at 5 a second.
		Game.Run(4);
		Assert.NotEqual(new Vector3(-40f, 0f, -2f), Boat.instance.transform.position);
		Game.Run(2);
		Assert.False(Boat.instance.available);
		Assert.Equal(new Vector3(-40f, 0f, -2f), Boat.instance.transform.position);
		Player.Current.Items.AddItem(Player.Current.Items.Gems.id, 100);
		Click("GUI/UIPortInterface/summonButton");
		// Called back, it sails the last two points of its route, at its pace too.
		Assert.False(Boat.instance.available);
		Game.Run(4);
		Assert.True(Boat.instance.available);
		Assert.Equal(new Vector3(-13f, 0f, -2f), Boat.instance.transform.position);

		// Sent off again, the ship sails in at a restart; summoned there, it shows its crates in the open window.
		fillAll();
		EngineHost.Quit();
		Game.Start(false);
		Game.Run(10);
		Tap(Port);
		Click("GUI/UIPortInterface/summonButton");
		var first = Player.Current.GetComponent<QuestManagerBoat>().ActiveQuests[0];
		Assert.True(Shown("GUI/UIPortInterface/crates/crate0 " + ItemDatabase.instance[first.tasks[0].itemID].name));
	}

	// A callback waits for the next return only: one that a later send or summon replaced is not kept for every
	// return after it.
	[Fact]
	public void AVehiclesReturnCallbackIsNotKeptPastTheCallThatReplacedIt()
	{
		Game.Start();
		Game.Run(6);
		int sent = 0, summoned = 0;
		Boat.instance.Send(() => sent++);
		Boat.instance.Summon(() => summoned++);
		Game.Run(8);
		Assert.True(Boat.instance.available);
		Assert.Equal(1, summoned);
		int fired = sent;
		Boat.instance.Send(null);
		Game.Run(8);
		Boat.instance.Summon(null);
		Game.Run(8);
		Assert.True(Boat.instance.available);
		Assert.Equal(fired, sent);
		Assert.Equal(1, summoned);
	}

	[Fact]
	public void BoardOrderFliesOutItsRewardIsCollectedOnThePlanesReturnAndARefusedOrderIsReplacedForGems()
	{
		StartGame();
		var board = Player.Current.GetComponent<QuestManagerBoard>();
		Tap(Board);
		var order = board.ActiveQuests[0];
		Assert.Equal(string.Join(", ", order.tasks.Select(t => ItemDatabase.instance[t.itemID].name + " " + t.itemCount)), Text("GUI/UIBoardInterface/orders/order0/name"));
		foreach (var task in order.tasks)
			Player.Current.Items.AddItem(task.itemID, task.itemCount);
		Click("GUI/UIBoardInterface/orders/order0/button");
		Click("GUI/UIBoardInterface/sendButton");
		Assert.DoesNotContain(order, board.ActiveQuests);
		Assert.False(Airplane.instance.available);
		Game.Run(31);
		// The app put aside while the plane flies saves its reward; once collected, it is not paid again after a restart.
		EngineHost.Pause(true);
		EngineHost.Pause(false);
		int coins = Coins;
		Click("GUI/UIBoardInterface/collectButton");
		Assert.Equal(coins + CoinReward(order), Coins);
		EngineHost.Quit();
		Game.Start(false);
		board = Player.Current.GetComponent<QuestManagerBoard>();
		Assert.Empty(board.pendingReward);
		Tap(Board);

		var refused = board.ActiveQuests[1];
		Click("GUI/UIBoardInterface/orders/order1/button");
		Click("GUI/UIBoardInterface/rejectButton");
		Assert.True(refused.time > 0);
		int gems = Gems;
		Click("GUI/UIBoardInterface/speedUpButton");
		Assert.DoesNotContain(refused, board.ActiveQuests);
		Assert.True(Gems < gems);

		var tasks = board.ActiveQuests.Select(q => q.tasks[0].itemID).ToList();
		EngineHost.Quit();
		Game.Start(false);
		Assert.Equal(tasks, Player.Current.GetComponent<QuestManagerBoard>().ActiveQuests.Select(q => q.tasks[0].itemID));
	}

	[Fact]
	public void TraderSellsItsGoodsAndBuysThePlayersWhoseMoneyComesBackWithItsVehicle()
	{
		StartGame();
		Game.Run(10);
		Tap("TraderVehicle");
		var trader = Trader.Current;
		var lot = trader.Items[0];
		int coins = Coins, stock = Player.Current.Items.ItemCount(lot.id);
		// A full warehouse takes no lot: the extension is offered and nothing is paid.
		var bread = ItemDatabase.instance.entries.Find(e => e.name == "bread").id;
		int free = Player.Current.Items.Size - Player.Current.Items.StorageItemsCount();
		Player.Current.Items.AddItem(bread, free);
		Click("GUI/UITraderInterface/goods/" + lot.Data.name);
		Assert.True(GUIManager.IsWindowOpened<UIExtendStorageInterface>());
		Assert.False(lot.IsBought);
		Assert.Equal(coins, Coins);
		Player.Current.Items.RemoveItem(bread, free);
		Tap("TraderVehicle");
		Click("GUI/UITraderInterface/goods/" + lot.Data.name);
		Assert.True(lot.IsBought);
		Assert.Equal(stock + (int)lot.Count, Player.Current.Items.ItemCount(lot.id));
		Assert.Equal(coins - (int)trader.GetBuyPrice(lot).Count, Coins);
		// A bought lot is not sold again.
		Click("GUI/UITraderInterface/goods/" + lot.Data.name);
		Assert.Equal(coins - (int)trader.GetBuyPrice(lot).Count, Coins);

		var flour = ItemDatabase.instance.entries.Find(e => e.name == "flour").id;
		Player.Current.Items.AddItem(flour, 3);
		stock = Player.Current.Items.ItemCount(flour);
		int sold = Math.Min(stock, trader.GetMaxBuyCount(ItemDatabase.instance[flour])), price = (int)trader.GetSellPrice(new Mimenia.SDK.Items.Item(flour, sold)).Count;
		Click("GUI/UITraderInterface/sale/flour");
		Assert.Equal(stock - sold, Player.Current.Items.ItemCount(flour));
		Assert.False(trader.IsAvailable);
		// Its vehicle drives off along its whole route at its pace (27 units at 5 a second) once it has turned.
		Game.Run(6);
		Assert.NotEqual(new Vector3(-40f, 0f, 14f), EngineHost.Find("TraderVehicle").transform.position);
		Game.Run(1.5f);
		Assert.Equal(new Vector3(-40f, 0f, 14f), EngineHost.Find("TraderVehicle").transform.position);
		EngineHost.Quit();
		Game.Start(false);
		trader = Trader.Current;
		Assert.True(trader.IsPendingReward);

		Tap("TraderVehicle");
		Click("GUI/UITraderInterface/speedUpButton");
		Game.Run(20);
		coins = Coins;
		Click("GUI/UITraderInterface/rewardButton");
		Assert.Equal(coins + price, Coins);
		Assert.False(trader.IsPendingReward);
	}
}
