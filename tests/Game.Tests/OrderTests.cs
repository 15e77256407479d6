using System;
using System.Linq;

using Mimenia.SDK;
using Mimenia.SDK.Quests;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Xunit;
using Xunit.Abstractions;

public class OrderTests
{
	private const string Station = "Players/Player/Entities/DeliveryStation";
	private const string Car = Station + "/car(Clone)";

	private readonly ITestOutputHelper output;

	public OrderTests(ITestOutputHelper _output)
	{
		output = _output;
	}

	private static CBQuestManager Quests
	{
		get { return Player.Current.Quests; }
	}

	private static int Coins
	{
		get { return (int)Player.Current.Items.Coins.Count; }
	}

	private static void Click(string path)
	{
		Assert.True(EventSystemStandIn.Click(EngineHost.Find(path)), path);
		Game.Run(0.5f);
	}

	private static void Tap(string path)
	{
		GameCamera.instance.Tap(EngineHost.Find(path));
		Game.Run(0.5f);
	}

	private static bool Shown(string path)
	{
		var target = EngineHost.Find(path);
		return target != null && target.activeInHierarchy;
	}

	private static string Text(string path)
	{
		return EngineHost.Find(path).GetComponent<Text>().text;
	}

	// A new game with the welcome tutorial (when it plays) played to its end.
	private static void StartGame()
	{
		Game.Start();
		if (!UITutorialInterface.IsOpen())
			return;
		Click("GUI/UITutorialInterface/nextButton");
		Click("GUI/UITutorialInterface/nextButton");
		Tap("Players/Player/Entities/WheatFarm");
		while (UITutorialInterface.IsOpen())
			Click("GUI/UITutorialInterface/nextButton");
	}

	// The player has made what the order asks for.
	private static void Stock(OtherQuestInfo quest)
	{
		foreach (var task in quest.tasks)
			Player.Current.Items.AddItem(task.Item.id, (int)task.Item.Count);
	}

	private void Print(GameObject t, int d)
	{
		if (!t.activeInHierarchy) return;
		var l = t.GetComponent<Text>();
		output.WriteLine(new string(' ', d * 2) + t.name + (l != null && !string.IsNullOrEmpty(l.text) ? " \"" + l.text + "\"" : ""));
		for (int i = 0; i < t.transform.childCount; i++) Print(t.transform.GetChild(i).gameObject, d + 1);
	}

	[Fact]
	public void DeliveryStationIsRepairedThenSendsTheCarWithAnOrderAndPaysItsReward()
	{
		StartGame();
		int coins = Coins;
		Tap(Station);
		Assert.True(Shown("GUI/UIRepairDelivery"));
		Click("GUI/UIRepairDelivery/okButton");
		Assert.True(Quests.DeliveryRepaired);
		Assert.Equal(coins - 100, Coins);

		Tap(Car);
		Assert.True(Shown("GUI/UICarQuests"));
		Click("GUI/UICarQuests/CarQuestItems/quest1");
		var order = Quests.CarQuests[1];
		Assert.Equal(order.Name, Text("GUI/UICarQuests/QuestText"));
		Stock(order);
		var stock = order.tasks.ToDictionary(t => t.Item.id, t => Player.Current.Items.ItemCount(t.Item.id));
		coins = Coins;
		int reward = order.GetCoinReward();
		Click("GUI/UICarQuests/SendButton");
		Assert.Same(order, Quests.ActiveCarQuest);
		Assert.DoesNotContain(order, Quests.CarQuests);
		Assert.All(order.tasks, t => Assert.Equal(stock[t.Item.id] - (int)t.Item.Count, Player.Current.Items.ItemCount(t.Item.id)));

		Game.Run(5);
		Tap(Car);
		Assert.True(Shown("GUI/UIProgressDelivery"));
		Game.Run(60);
		Tap(Car);
		Assert.Equal(coins + reward, Coins);
		Assert.Null(Quests.ActiveCarQuest);

		var names = Quests.CarQuests.Select(q => q.Name).ToList();
		EngineHost.Quit();
		Game.Start(false);
		Assert.True(Quests.DeliveryRepaired);
		Assert.Equal(names, Quests.CarQuests.Select(q => q.Name));
	}

	[Fact]
	public void ScratchFestival()
	{
		StartGame();
		var done = (System.Collections.Generic.List<QuestData>)typeof(CBQuestManager).GetField("completeQuests", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Quests);
		foreach (QuestData e in QuestDatabase.Instance.entries) done.Add(e);
		Tap("Players/Player/Entities/Festival");
		Click("GUI/UIRepairFestival/okButton");
		output.WriteLine("repaired " + Quests.FestivalIsRepaired);
		Game.Run(3);
		Tap("Players/Player/Entities/Festival");
		foreach (var t in Quests.FestivalQuest.tasks) Player.Current.Items.AddItem(t.Item.id, (int)t.Item.Count);
		Click("GUI/UIFestivalInterface/okButton");
		output.WriteLine("mult " + CBQuestManager.currentFestivalMultiplier);
		Game.Run(10);
		Tap("Players/Player/Entities/Festival");
		Click("GUI/UIProgressFestival/speedUpButton");
		output.WriteLine("gems " + Player.Current.Items.Gems.Count);
		var fe = Player.Current.Entities.GetEntity("Festival");
		output.WriteLine("job " + fe.GetData<Mimenia.SDK.Entities.ComponentJobQueueData>().GetCurrentJob() + " ser " + Prime31.Json.encode(fe.Serialize()));
		EngineHost.Quit();
		Game.Start(false);
		output.WriteLine("mult " + CBQuestManager.currentFestivalMultiplier + " rep " + Quests.FestivalIsRepaired);
		fe = Player.Current.Entities.GetEntity("Festival");
		output.WriteLine("job " + fe.GetData<Mimenia.SDK.Entities.ComponentJobQueueData>().GetCurrentJob() + " ser " + Prime31.Json.encode(fe.Serialize()));
		Print(EngineHost.Find("Players/Player/Entities/Festival"), 0);
	}
}
