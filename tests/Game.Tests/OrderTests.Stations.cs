/*
 * Plays the delivery station, railway, festival and tourist through the Game helpers and the quest
 * manager Quests. The station, railway and festival are first repaired for coins. Each then runs
 * its orders: items are stocked and sent or loaded, time is run forward, and the reward is checked
 * in coins and items. Each of these tests then quits and starts on the same save to check the
 * repair flags and pending orders. Other tests check that closed windows and destroyed scene
 * objects leave no handlers on longer-lived events. They also check that an empty delivery row
 * sends nothing, an empty walk moves no one, and the festival progress window opens and closes for
 * a building without jobs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Mimenia.SDK;
using Mimenia.SDK.Entities;

using UnityEngine;

using Xunit;

using static Game;

// The delivery station, the railway, the festival and the tourist zone.
public partial class OrderTests
{
	/// <summary>
	/// Scene paths of the entities these tests tap, all under the player's entities.
	/// </summary>
	private const string Railway = "Players/Player/Entities/Railway";
	private const string Farm = "Players/Player/Entities/WheatFarm";
	private const string Fest = "Players/Player/Entities/Festival";
	private const string Tourist = "Players/Player/Entities/Tourist";

	[Fact]
	public void DeliveryStationIsRepairedThenSendsTheCarWithAnOrderAndPaysItsReward()
	{
		StartGame();
		int coins = Coins;
		// Repairing the station takes 100 coins and sets DeliveryRepaired.
		Tap(Station);
		Assert.True(Shown("GUI/UIRepairDelivery"));
		Click("GUI/UIRepairDelivery/okButton");
		Assert.True(Quests.DeliveryRepaired);
		Assert.Equal(coins - 100, Coins);

		Tap(Car);
		Assert.True(Shown("GUI/UICarQuests"));
		// quest1 is the second row, so its order is CarQuests[1], whose name the window shows.
		Click("GUI/UICarQuests/CarQuestItems/quest1");
		var order = Quests.CarQuests[1];
		Assert.Equal(order.Name, Text("GUI/UICarQuests/QuestText"));
		Stock(order);
		// Counts after stocking, keyed by item id, so sending can be checked to take exactly each
		// task's count.
		var stock = order.tasks.ToDictionary(t => t.Item.id, t => Player.Current.Items.ItemCount(t.Item.id));
		coins = Coins;
		int reward = order.GetCoinReward();
		Click("GUI/UICarQuests/SendButton");
		// Sending makes the order the active one and removes it from the list.
		Assert.Same(order, Quests.ActiveCarQuest);
		Assert.DoesNotContain(order, Quests.CarQuests);
		Assert.All(order.tasks, t => Assert.Equal(stock[t.Item.id] - (int)t.Item.Count, Player.Current.Items.ItemCount(t.Item.id)));

		// Five seconds on the car is away, and a tap shows its progress. Sixty more bring it back,
		// and the next tap pays.
		Game.Run(5);
		Tap(Car);
		Assert.True(Shown("GUI/UIProgressDelivery"));
		Game.Run(60);
		int level = Player.Current.level;
		Tap(Car);
		// Its exp may bring a new level, which pays the level's coins too.
		int levelCoins = Enumerable.Range(level + 1, Player.Current.level - level).Sum(l => (int)PlayerExperience.BasicReward(l)[0].Count);
		Assert.Equal(coins + reward + levelCoins, Coins);
		Assert.Null(Quests.ActiveCarQuest);

		// The remaining order names, in order, and the repaired flag come back from the save.
		var names = Quests.CarQuests.Select(q => q.Name).ToList();
		EngineHost.Quit();
		Game.Start(false);
		Assert.True(Quests.DeliveryRepaired);
		Assert.Equal(names, Quests.CarQuests.Select(q => q.Name));
		Tap(Car);
		// After the restart an order can still be stocked and sent, and the car leaves again.
		Stock(Quests.CarQuests[0]);
		Click("GUI/UICarQuests/SendButton");
		Game.Run(5);
		Tap(Car);
		Assert.True(Shown("GUI/UIProgressDelivery"));
	}

	[Fact]
	public void DeliveryWindowLeavesNoHandlerWhenClosedAndARowWithoutOrderHasNothingToSend()
	{
		StartGame();
		Tap(Station);
		Click("GUI/UIRepairDelivery/okButton");
		// OnQuestEnabled is a private instance delegate of the quest manager, read by reflection.
		// Opening and closing the window twice must leave no handler targeting it.
		var enabled = typeof(CBQuestManager).GetField("OnQuestEnabled", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		for (int i = 0; i < 2; i++)
		{
			Tap(Car);
			Click("GUI/UICarQuests/CloseButton");
		}
		Assert.DoesNotContain(((System.Delegate)enabled.GetValue(Quests))?.GetInvocationList() ?? new System.Delegate[0], h => h.Target is UICarQuests);

		// The fourth row holds no order before level 5.
		Tap(Car);
		// quest3, the fourth row, is selected directly; with no order behind it the info panel
		// stays hidden.
		UICarQuests.Instance.Select(EngineHost.Find("GUI/UICarQuests/CarQuestItems/quest3").GetComponent<CarQuestItem>());
		Assert.False(Shown("GUI/UICarQuests/QuestInfo"));
		var errors = new System.Collections.Generic.List<string>();
		// Exceptions logged while the send button is clicked are collected through
		// Application.logMessageReceived, and the handler is removed right after. None may appear,
		// and no order becomes active.
		Application.LogCallback collect = (message, stack, type) => { if (type == LogType.Exception) errors.Add(message); };
		Application.logMessageReceived += collect;
		Click("GUI/UICarQuests/SendButton");
		Application.logMessageReceived -= collect;
		Assert.Empty(errors);
		Assert.Null(Quests.ActiveCarQuest);
	}

	[Fact]
	public void RailwayIsRepairedThenItsLoadedTrainLeavesIsCalledBackWithGemsAndBringsTheRewards()
	{
		StartGame();
		// Before the first quest is done, the railway only floats a message.
		Tap(Railway);
		// Before the first quest is done, a tap on the railway only floats train_sorry in the
		// soaring text.
		Assert.Equal("train_sorry", Text("GUI/SoaringText/text"));
		FinishFirstQuest();
		int coins = Coins;
		Tap(Railway);
		Assert.True(Shown("GUI/UIRepairRailway"));
		// The repair takes 200 coins and sets TrainIsRepaired.
		Click("GUI/UIRepairRailway/okButton");
		Assert.True(Quests.TrainIsRepaired);
		Assert.Equal(coins - 200, Coins);

		// The train comes along its whole route at its pace: 28 units at 2 a second.
		Game.Run(10);
		// The run takes 14 seconds, so at 10 the train is still not available; at 30 it is.
		Assert.False(Train.instance.available);
		Game.Run(20);
		Assert.True(Train.instance.available);
		Stock(Quests.TrainQuest);
		// Each wagon, named wagon0 onward by carriage index, is tapped to load it; once all are
		// tapped the train leaves.
		for (int i = 0; i < Train.instance.Carriages.Length; i++)
			Tap("Train/wagon" + i);
		Assert.False(Train.instance.available);
		// Coins across all pending train bonuses, flattened from the list of reward lists; the
		// assertion requires some.
		int reward = Quests.TrainBonus.SelectMany(r => r).Where(r => r.id == Player.Current.Items.Coins.id).Sum(r => (int)r.Count);
		Assert.True(reward > 0);

		Game.Run(10);
		Tap(Railway);
		Assert.True(Shown("GUI/UISpeedUpTrain"));
		int gems = (int)Player.Current.Items.Gems.Count;
		// The price is read from the window's text, and couseNowButton takes exactly that many
		// gems.
		int price = int.Parse(Text("GUI/UISpeedUpTrain/speedUpPriceText"));
		Click("GUI/UISpeedUpTrain/couseNowButton");
		Assert.Equal(gems - price, (int)Player.Current.Items.Gems.Count);
		// Forty seconds after the call-back, the train is available again.
		Game.Run(40);
		Assert.True(Train.instance.available);

		coins = Coins;
		// Tapping the returned wagons hands out the bonuses: TrainBonus empties and coins grow by
		// at least the reward.
		for (int i = 0; i < Train.instance.Carriages.Length; i++)
			Tap("Train/wagon" + i);
		Game.Run(2);
		Assert.Empty(Quests.TrainBonus);
		Assert.True(Coins >= coins + reward);

		// Tasks as "id x count" strings, so the reloaded train quest is compared by value.
		var tasks = Quests.TrainQuest.tasks.Select(t => t.Item.id + "x" + t.Item.Count).ToList();
		EngineHost.Quit();
		Game.Start(false);
		Assert.True(Quests.TrainIsRepaired);
		Assert.Equal(tasks, Quests.TrainQuest.tasks.Select(t => t.Item.id + "x" + t.Item.Count));
	}

	// The city loaded again (as on coming home from a visit) with another number of wagons set: the train has just
	// that many, none left over from before.
	[Fact]
	public void TrainLoadedAgainWithAnotherWagonCountHasJustThatMany()
	{
		StartPlaying();
		// carriageCount is private and set to 3 by reflection before Player.Current.Load rebuilds
		// the city. Passing true to GetComponentsInChildren counts inactive carriages too, so
		// leftover wagons would be counted.
		typeof(CBQuestManager).GetField("carriageCount", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Quests, 3);
		Player.Current.Load();
		Game.Run(1);
		Assert.Equal(3, EngineHost.Find("Train").GetComponentsInChildren<Carriage>(true).Length);
	}

	[Fact]
	public void FestivalProgressWindowOpenedForABuildingWithoutJobsCloses()
	{
		Game.StartPlaying();
		var fountain = Player.Current.Entities.GetEntity("Fountain");
		// The fountain has no job queue data, yet Open returns true and Close leaves the window
		// closed.
		Assert.Null(fountain.GetData<ComponentJobQueueData>());
		var window = Mimenia.SDK.GUI.GUIManager.Instance.GetWindow<UIProgressFestival>();
		Assert.True(window.Open(fountain));
		window.Close();
		Assert.False(window.IsOpened);
	}

	[Fact]
	public void FestivalIsRepairedStartedForItsItemsSpedUpWithGemsAndShowsFireworksOnSwipes()
	{
		StartGame();
		FinishFirstQuest();
		int coins = Coins;
		Tap(Fest);
		Assert.True(Shown("GUI/UIRepairFestival"));
		// The repair takes 150 coins and sets FestivalIsRepaired; three seconds follow before the
		// next tap.
		Click("GUI/UIRepairFestival/okButton");
		Assert.True(Quests.FestivalIsRepaired);
		Assert.Equal(coins - 150, Coins);
		Game.Run(3);

		Tap(Fest);
		Assert.True(Shown("GUI/UIFestivalInterface"));
		Stock(Quests.FestivalQuest);
		// Starting the festival creates a current job, makes the festival multiplier the current
		// one and shows the fireworks.
		Click("GUI/UIFestivalInterface/okButton");
		var jobs = Player.Current.Entities.GetEntity("Festival").GetData<ComponentJobQueueData>();
		Assert.NotNull(jobs.GetCurrentJob());
		Assert.Equal(Quests.festivalMultiplier, CBQuestManager.currentFestivalMultiplier);
		Assert.True(Shown("GUI/FestivalFireworks"));

		Game.Run(3);
		Tap(Fest);
		Assert.True(Shown("GUI/UIProgressFestival"));
		int gems = (int)Player.Current.Items.Gems.Count;
		// The speed-up takes FestivalSpeedUp gems and adds addedFestivalTime to the timer. The
		// range allows up to 2 less for the time that passes during the click's half second.
		int time = jobs.GetCurrentJob().Timer;
		Click("GUI/UIProgressFestival/speedUpButton");
		Assert.Equal(gems - Quests.FestivalSpeedUp, (int)Player.Current.Items.Gems.Count);
		Assert.InRange(jobs.GetCurrentJob().Timer, time + Quests.addedFestivalTime - 2, time + Quests.addedFestivalTime);

		// Three seconds later the show is over. Ten drags of the train object, to x = 0 through 9,
		// start a new one.
		Game.Run(3);
		Assert.False(Shown("GUI/FestivalFireworks"));
		for (int i = 0; i < 10; i++)
			Program.Drag(EngineHost.Find("Train"), new Vector3(i, 0f, 0f));
		Assert.True(Shown("GUI/FestivalFireworks"));
		// The new show's fireworks are its own, none destroyed with the last show.
		var fireworks = typeof(FestivalFireworks).GetField("fireworks", BindingFlags.Instance | BindingFlags.NonPublic);
		// fireworks is the component's private list; no entry may be a destroyed object.
		Assert.DoesNotContain((List<GameObject>)fireworks.GetValue(EngineHost.Find("GUI/FestivalFireworks").GetComponent<FestivalFireworks>()), f => f == null);

		EngineHost.Quit();
		Game.Start(false);
		// The running job and the current multiplier come back from the save.
		Assert.NotNull(Player.Current.Entities.GetEntity("Festival").GetData<ComponentJobQueueData>().GetCurrentJob());
		Assert.Equal(Quests.festivalMultiplier, CBQuestManager.currentFestivalMultiplier);
	}

	[Fact]
	public void TouristIsServedInTheTouristShopPaysAndComesBackWithANewRequest()
	{
		StartGame();
		var tourist = (EntityCustomer)Player.Current.Entities.GetEntity("Tourist");
		Assert.True(tourist.IsWaitingForQuest);
		var quest = tourist.Quest;
		// Counts are recorded before each task's items are added, so serving must bring every
		// count back to this stock.
		var stock = quest.tasks.ToDictionary(t => t.itemID, t => Player.Current.Items.ItemCount(t.itemID));
		foreach (var task in quest.tasks)
			Player.Current.Items.AddItem(task.itemID, task.itemCount);
		int coins = Coins;
		int reward = quest.rewards.Where(r => r.itemID == Player.Current.Items.Coins.id).Sum(r => r.itemCount);
		Tap(Tourist);
		Assert.True(Shown("GUI/UIShopInTouristZoneInterface"));
		// The task row is dragged onto the map at (4, 0, -7). That serves the quest: it pays the
		// coin rewards, clears the quest and closes the window.
		Program.Drag(EngineHost.Find("GUI/UIShopInTouristZoneInterface/taskItems/prefab(Clone)"), new Vector3(4f, 0f, -7f));
		Game.Run(1);
		Assert.Equal(coins + reward, Coins);
		Assert.All(quest.tasks, t => Assert.Equal(stock[t.itemID], Player.Current.Items.ItemCount(t.itemID)));
		Assert.Null(tourist.Quest);
		Assert.False(Shown("GUI/UIShopInTouristZoneInterface"));

		// After 150 seconds the tourist waits with a new request, which must be the same after
		// restart.
		Game.Run(150);
		Assert.True(tourist.IsWaitingForQuest);
		var tasks = tourist.Quest.tasks.Select(t => t.itemID + "x" + t.itemCount).ToList();
		EngineHost.Quit();
		Game.Start(false);
		tourist = (EntityCustomer)Player.Current.Entities.GetEntity("Tourist");
		Assert.Equal(tasks, tourist.Quest.tasks.Select(t => t.itemID + "x" + t.itemCount));
	}

	// A tourist sent round a walk with no points (the spawner's walk for a tourist it was given none) stays put.
	[Fact]
	public void TouristSentRoundAnEmptyWalkStaysPut()
	{
		StartPlaying();
		var unit = EngineHost.Find(Tourist).GetComponent<TownUnit>();
		Vector3 place = unit.transform.position;
		// Both an empty UnitPath and null are given; neither may move the unit in the second that
		// follows.
		unit.MoveAround(new UnitPath());
		unit.MoveAround(null);
		Game.Run(1);
		Assert.Equal(place, unit.transform.position);
	}

	// The objects of a scene (the station, the festival, the train and its wagons, the steamship, the HUD's drops),
	// destroyed as a scene change destroys them, leave no handler on the events of the game that outlive them.
	[Fact]
	public void DestroyedStationsTrainShipAndDropsLeaveNoHandlersOnTheEventsThatOutliveThem()
	{
		StartGame();
		FinishFirstQuest();
		Tap(Railway);
		Click("GUI/UIRepairRailway/okButton");
		Tap(Fest);
		Click("GUI/UIRepairFestival/okButton");
		Game.Run(30);
		Tap(Fest);
		Stock(Quests.FestivalQuest);
		Click("GUI/UIFestivalInterface/okButton");
		var festival = Player.Current.Entities.GetEntity("Festival");
		var lasting = new object[] { Player.Current.Items, festival, festival.GetData<ComponentJobQueueData>() };
		// Unity destroys objects at the end of a frame, so half a second of frames runs before the
		// fields are read.
		foreach (string path in new[] { Station, Fest, "Train", "Steamship", "GUI/DropContainer" })
			UnityEngine.Object.Destroy(EngineHost.Find(path));
		Game.Run(0.5f);

		// Collects the values of every static field in the game's assembly. It adds the instance
		// fields, at each level of the class hierarchy, of the items, the festival entity and its
		// job queue data, which outlive the scene.
		var fields = typeof(GameStart).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)).Select(f => f.GetValue(null));
		foreach (object owner in lasting)
			for (Type type = owner.GetType(); type != null; type = type.BaseType)
				fields = fields.Concat(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Select(f => f.GetValue(owner)));
		var destroyed = new[] { typeof(DeliveryStation), typeof(Festival), typeof(Carriage), typeof(Steamship), typeof(DropContainer) };
		// A handler fails the test when its target is a MonoBehaviour that Unity reports destroyed
		// (== null) and is of one of the destroyed types.
		Assert.DoesNotContain(fields.OfType<Delegate>().SelectMany(d => d.GetInvocationList()),
			h => h.Target is MonoBehaviour target && target == null && destroyed.Contains(target.GetType()));
	}

	// The level reached in the tutorial shown, then the story's first quest (four wheat from the farm) taken, played
	// and paid: the railway waits for it.
	private static void FinishFirstQuest()
	{
		// Closes the level-up window and opens the quest from its notification. Then, twice, it
		// drags the farm's recipe row onto the map and taps the farm again 16 seconds later,
		// before taking the reward.
		Click("GUI/UILevelUpInterface/closeButton");
		Click("GUI/UIQuestNotification");
		for (int i = 0; i < 2; i++)
		{
			Tap(Farm);
			Program.Drag(EngineHost.Find("GUI/UIProductionInterface/RecieptItems/prefab(Clone)"), new Vector3(0f, 0f, 6f));
			Game.Run(16f);
			Tap(Farm);
		}
		Click("GUI/QuestsInterface/takeRewardButton");
		Game.Run(3);
	}
}
