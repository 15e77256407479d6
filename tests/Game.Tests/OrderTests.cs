using System;
using System.Linq;

using Mimenia.SDK;
using Mimenia.SDK.Quests;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Xunit;
using Xunit.Abstractions;

public partial class OrderTests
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

	private void Print(GameObject t, int d)
	{
		if (!t.activeInHierarchy) return;
		var l = t.GetComponent<Text>();
		output.WriteLine(new string(' ', d * 2) + t.name + (l != null && !string.IsNullOrEmpty(l.text) ? " \"" + l.text + "\"" : ""));
		for (int i = 0; i < t.transform.childCount; i++) Print(t.transform.GetChild(i).gameObject, d + 1);
	}
}
