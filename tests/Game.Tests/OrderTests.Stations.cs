using System.Linq;

using Mimenia.SDK;

using UnityEngine;

using Xunit;

// The delivery station, the railway, the festival and the tourist zone.
public partial class OrderTests
{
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
}
