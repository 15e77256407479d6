using System.Linq;

using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.GUI.Window;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Xunit;

// Story quests, citizens' requests and achievements, driven as the player does.
public class QuestTests
{
	private const string Farm = "Players/Player/Entities/WheatFarm";
	private const string Citizen = "Players/Player/Entities/Citizen";
	private const string Objective = "GUI/QuestsInterface/questItem/prefab(Clone)/countText";

	// A new city (or the saved one again) with the welcome tutorial put aside and its dialog closed.
	private static void Start(bool fresh = true)
	{
		Game.Start(fresh);
		EngineHost.Find("Tutorials/Welcome").GetComponent<Tutorial>().Stop();
		UITutorialInterface.Hide();
		Game.Run(0.5f);
	}

	private static int Count(string item)
	{
		return Player.Current.Items.ItemCount(ItemDatabase.instance.entries.Find(e => e.name == item).id);
	}

	private static string Text(string path)
	{
		return EngineHost.Find(path).GetComponent<Text>().text;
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

	private static void Drag(string path, Vector3 point)
	{
		Program.Drag(EngineHost.Find(path), point);
		Game.Run(0.5f);
	}

	// Two wheat from the farm: start its job, wait and collect.
	private static void Harvest()
	{
		Tap(Farm);
		Drag("GUI/UIProductionInterface/RecieptItems/prefab(Clone)", new Vector3(0f, 0f, 6f));
		Game.Run(16f);
		Tap(Farm);
	}

	private static string ObjectiveOfActiveQuest()
	{
		Click("GUI/questGuiList/prefab(Clone)/button");
		string progress = Text(Objective);
		Click("GUI/QuestsInterface/closeButton");
		return progress;
	}

	[Fact]
	public void StoryQuestComesFromTheGiverCountsHarvestsThroughAReloadAndPaysWhenTaken()
	{
		Start();
		Click("GUI/UIQuestNotification/panel");
		Assert.Equal("0/4", ObjectiveOfActiveQuest());
		Harvest();
		Assert.Equal("2/4", ObjectiveOfActiveQuest());

		EngineHost.Quit();
		Start(false);
		Assert.Equal("2/4", ObjectiveOfActiveQuest());
		Harvest();
		Assert.True(GUIManager.IsWindowOpened<QuestsInterface>());
		Assert.Equal("4/4", Text(Objective));
		int coins = Count("coins");
		Click("GUI/QuestsInterface/takeRewardButton");
		Assert.Equal(coins + 50, Count("coins"));

		Game.Run(6f);
		Assert.Equal("quest_FirstHouse", Player.Current.Quests.AllQuests.SelectMany(l => l.Orders).Single().OwnerQuest.Title);
		Assert.Equal("1/2", ObjectiveOfActiveQuest());
	}
}
