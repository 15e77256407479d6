using System.Linq;

using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Xunit;

// The remaining screens: level up, settings, rename, daily bonus, vote.
public class ScreenTests
{
	private static void Start(bool fresh = true)
	{
		Game.Start(fresh);
		foreach (var tutorial in TutorialBase.Active.OfType<Tutorial>().ToArray())
			tutorial.Stop();
		UITutorialInterface.Hide();
		Game.Run(0.5f);
	}

	private static void Reload()
	{
		EngineHost.Quit();
		Start(false);
	}

	private static void Click(string path)
	{
		Assert.True(EventSystemStandIn.Click(EngineHost.Find(path)), path);
		Game.Run(1f);
	}

	private static string Text(string path)
	{
		return EngineHost.Find(path).GetComponent<Text>().text;
	}

	private static bool Opened<T>() where T : WindowBase
	{
		return GUIManager.Instance.GetWindow<T>().IsOpened;
	}

	// The exp bar runs to its end before the window comes up; it lists the level's rewards and what it opens.
	[Fact]
	public void LevelUpWindowOpensWhenTheExpBarHasRunAndListsTheLevel()
	{
		Start();
		Player.Current.Items.AddItem(ItemDatabase.instance.expId, PlayerExperience.maxExp);
		Assert.Equal(2, Player.Current.level);
		Assert.False(Opened<UILevelUpInterface>());

		Game.Run(3f);
		Assert.True(Opened<UILevelUpInterface>());
		Assert.Equal("2", Text("GUI/UILevelUpInterface/levelText"));
		Assert.Equal("50", EngineHost.Find("GUI/UILevelUpInterface/rewardItems").GetComponentInChildren<Text>().text);
		var news = EntityDatabase.GetNews(2);
		Assert.NotEmpty(news.NewEntities);
		Assert.Equal(news.NewEntities.Count + news.NewReceipes.Count(r => r.Category != ItemCategory.Currency) + news.IncreasedCapacity.Count, EngineHost.Find("GUI/UILevelUpInterface/newItemPanel").GetComponentsInChildren<NewItemsPrefab>().Length);
	}
}
