using System.Linq;

using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Xunit;

using static Game;

// The remaining screens: level up, settings, rename, daily bonus, vote, the blackout between game modes.
public class ScreenTests
{
	private static void Click(string path)
	{
		Assert.True(EventSystemStandIn.Click(EngineHost.Find(path)), path);
		Game.Run(1f);
	}

	private static bool Opened<T>() where T : WindowBase
	{
		return GUIManager.Instance.GetWindow<T>().IsOpened;
	}

	// The exp bar runs to its end before the window comes up; it lists the level's rewards and what it opens.
	[Fact]
	public void LevelUpWindowOpensWhenTheExpBarHasRunAndListsTheLevel()
	{
		StartPlaying();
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

	private static void Type(params KeyCode[] keys)
	{
		foreach (KeyCode key in keys)
		{
			EngineHost.PressKey(key);
			Game.Run(0.05f);
		}
	}

	// The name is typed into the billboard window; a name of spaces only is refused and the old one stays.
	[Fact]
	public void RenamedCityKeepsItsNameOverReloadAndABlankNameIsRefused()
	{
		StartPlaying();
		Click("GUI/UIMainInterface/renameCityButton");
		Click("GUI/BillboardInterface/nameField");
		Type(KeyCode.O, KeyCode.A, KeyCode.K, KeyCode.Space, KeyCode.B, KeyCode.A, KeyCode.Y);
		Click("GUI/BillboardInterface/okButton");
		Assert.False(Opened<BillboardInterface>());
		Assert.Equal("oak bay", Text("GUI/UIMainInterface/cityNameText"));

		Reload();
		Assert.Equal("oak bay", Text("GUI/UIMainInterface/cityNameText"));
		Click("GUI/UIMainInterface/renameCityButton");
		Click("GUI/BillboardInterface/nameField");
		Type(KeyCode.Space);
		Click("GUI/BillboardInterface/okButton");
		Assert.Equal("oak bay", Text("GUI/UIMainInterface/cityNameText"));
	}

	private static int Coins
	{
		get { return (int)Player.Current.Items.Coins.Count; }
	}

	// From level 5 the daily bonus opens at the start; the first day pays K + L * 5 coins once, and the streak and
	// the collected flag are saved.
	[Fact]
	public void DailyBonusOpensFromLevelFivePaysItsFormulaOnceADay()
	{
		StartPlaying();
		Player.Current.level = 5;
		Reload();
		Game.Run(3f);
		Assert.True(Opened<UIDailyBonus>());
		Assert.Equal("35", EngineHost.Find("GUI/UIDailyBonus/rewardList").GetComponentInChildren<Text>().text);
		int coins = Coins;
		Click("GUI/UIDailyBonus/takeButton");
		Assert.False(Opened<UIDailyBonus>());
		Assert.Equal(coins + 35, Coins);

		Reload();
		Game.Run(3f);
		Assert.False(Opened<UIDailyBonus>());
		Assert.Equal(0, UIDailyBonus.Instance.InARow);
		Assert.True(UIDailyBonus.Instance.IsCollected);
	}

	// The next day the streak goes on to the second day's bonus; a day missed starts it over.
	[Fact]
	public void DailyStreakGoesOnTheNextDayAndStartsOverAfterAMissedDay()
	{
		StartPlaying();
		Player.Current.level = 5;
		UIDailyBonus.Instance.CollectAll();
		Player.Current.IsDateChanged = true;
		Player.Current.IsDaily = true;
		UIDailyBonus.Instance.Deserialize(Player.Current, UIDailyBonus.Instance.Serialize(Player.Current));
		Assert.Equal(1, UIDailyBonus.Instance.InARow);
		Assert.False(UIDailyBonus.Instance.IsCollected);
		Assert.Equal(20 + 25, UIDailyBonus.Instance.DailyBonusFind(1).Coins);

		Player.Current.IsDaily = false;
		UIDailyBonus.Instance.Deserialize(Player.Current, UIDailyBonus.Instance.Serialize(Player.Current));
		Assert.Equal(0, UIDailyBonus.Instance.InARow);
	}

	// From level 6 (after the daily bonus) a gain with 10 exp asks once for a vote; voting opens the store page and is remembered over a reload.
	[Fact]
	public void VotePromptComesAtLevelSixAndAVoteIsRemembered()
	{
		StartPlaying();
		Player.Current.level = 6;
		Reload();
		Game.Run(3f);
		Click("GUI/UIDailyBonus/takeButton");
		Assert.False(Opened<UIVoteInterface>());
		Player.Current.Items.AddItem(ItemDatabase.instance.expId, 10);
		Game.Run(2f);
		Assert.True(Opened<UIVoteInterface>());
		Click("GUI/UIVoteInterface/voteButton");
		Assert.False(Opened<UIVoteInterface>());

		Reload();
		Player.Current.Items.AddItem(ItemDatabase.instance.expId, 10);
		Game.Run(2f);
		Assert.False(Opened<UIVoteInterface>());
	}

	// Sound and music go off and stay off over a reload; a language button rewrites the labels in that language and
	// the choice is kept.
	// The blackout between game modes (no mode change uses it yet): started again while it runs, it swaps once.
	[Fact]
	public void BlackoutStartedAgainWhileItRunsSwapsOnce()
	{
		Game.Start();
		var blackout = new GameObject("blackout");
		blackout.AddComponent<CanvasGroup>();
		var transition = blackout.AddComponent<BlackoutScreenTransition>();
		int swaps = 0;
		transition.StartTransition(() => swaps++);
		Game.Run(0.2f);
		transition.StartTransition(() => swaps++);
		Game.Run(10f);
		Assert.Equal(1, swaps);
		Assert.False(blackout.activeSelf);
	}

	[Fact]
	public void SettingsKeepSoundMusicAndLanguageOverReload()
	{
		StartPlaying();
		Click("GUI/UIMainInterface/settingsButton");
		Assert.Equal("Sound", Text("GUI/UISettingsInterface/soundButton/label"));
		Click("GUI/UISettingsInterface/soundButton");
		Click("GUI/UISettingsInterface/musicButton");
		Click("GUI/UISettingsInterface/frButton");
		Assert.Equal("Son", Text("GUI/UISettingsInterface/soundButton/label"));
		Assert.Equal("Paramètres", Text("GUI/UISettingsInterface/titleText"));

		Reload();
		Assert.False(SoundManager.sfx);
		Assert.False(SoundManager.music);
		Assert.Equal("Ma ville", Text("GUI/UIMainInterface/cityNameText"));
		Click("GUI/UIMainInterface/settingsButton");
		Assert.Equal("Son", Text("GUI/UISettingsInterface/soundButton/label"));
		Assert.True(EngineHost.Find("GUI/UISettingsInterface/frButton/okImage").activeSelf);
	}
}
