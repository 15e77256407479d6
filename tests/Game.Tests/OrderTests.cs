using System;
using System.Linq;

using Mimenia.SDK;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Xunit;
using Xunit.Abstractions;

public class OrderTests
{
	private const string Station = "Players/Player/Entities/DeliveryStation";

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

	// A new game with the welcome tutorial played to its end.
	private static void StartGame()
	{
		Game.Start();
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

		Tap(Station);
		Assert.True(Shown("GUI/UICarQuests"));
		Click("GUI/UICarQuests/CarQuestItems/quest1");
		var order = Quests.CarQuests[1];
		Assert.Equal(order.Name, Text("GUI/UICarQuests/QuestText"));
		Stock(order);
		coins = Coins;
		int reward = order.GetCoinReward();
		Click("GUI/UICarQuests/SendButton");
		Assert.Same(order, Quests.ActiveCarQuest);
		Assert.DoesNotContain(order, Quests.CarQuests);
		Assert.All(order.tasks, t => Assert.Equal(0, Player.Current.Items.ItemCount(t.Item.id)));

		Game.Run(5);
		Tap(Station);
		Assert.True(Shown("GUI/UIProgressDelivery"));
		Game.Run(60);
		Tap(Station);
		Assert.Equal(coins + reward, Coins);
		Assert.Null(Quests.ActiveCarQuest);

		var names = Quests.CarQuests.Select(q => q.Name).ToList();
		EngineHost.Quit();
		Game.Start(false);
		Assert.True(Quests.DeliveryRepaired);
		Assert.Equal(names, Quests.CarQuests.Select(q => q.Name));
	}
}
