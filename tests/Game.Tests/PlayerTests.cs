/*
 * Covers saving and loading the player, spotting a save written by an older version, levelling up
 * from exp, and an event handler built through reflection. Each test begins with Game.Start(); the
 * save tests then call EngineHost.Quit() and Game.Start(false) and expect the values set before
 * quitting to come back from the stored save. The version and level-up tests add handlers to
 * static Player events and remove them in finally blocks, so later tests do not inherit them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mimenia.SDK;
using Mimenia.SDK.Networking;

using UnityEngine;

using Xunit;

public class PlayerTests
{
	/// <summary>
	/// Counts only entities whose IsTemporary is false, so the count taken before quitting can be
	/// compared with the one after loading.
	/// </summary>
	private static int SavedEntities()
	{
		return Player.Current.Entities.GetEntities().Count(e => !e.IsTemporary);
	}

	[Fact]
	public void SaveThenLoadKeepsItemsEntitiesAndLevel()
	{
		Game.Start();
		Player.Current.Items.AddItem(ItemDatabase.instance.basicCurrencyId, 5);
		Player.Current.level = 3;
		int coins = (int)Player.Current.Items.Coins.Count;
		int entities = SavedEntities();
		// Makes sure the entity comparison after loading is not just zero against zero.
		Assert.True(entities > 0);
		EngineHost.Quit();

		Game.Start(false);
		Assert.Equal(coins, (int)Player.Current.Items.Coins.Count);
		Assert.Equal(entities, SavedEntities());
		Assert.Equal(3, Player.Current.level);
	}

	[Fact]
	public void LoadOfOlderSaveReportsVersionChange()
	{
		Game.Start();
		EngineHost.Quit();
		// Reads the stored save back, sets its "ver" entry to "1.0", writes it under the same keys
		// and flushes PlayerPrefs, so the next start loads a save that reports version 1.0.
		Assert.True(ServerDataTransfer.getDataFromPref("CityBuilderFile", "data_0"));
		var data = new Dictionary<string, string>(ServerDataTransfer.lastLoadedData);
		data["ver"] = "1.0";
		ServerDataTransfer.SaveDataOnPref("CityBuilderFile", data, "data_0");
		PlayerPrefs.Save();

		var seen = new List<GameVersion>();
		Action<Player, GameVersion> onChanged = (player, version) => seen.Add(version);
		Player.OnVersionChanged += onChanged;
		try
		{
			Game.Start(false);
			Assert.Equal(new GameVersion(1, 0), Assert.Single(seen));
			EngineHost.Quit();
			// A second load must add nothing to seen, so the change is reported for the rewritten
			// save only, not on every start.
			Game.Start(false);
			Assert.Single(seen);
		}
		finally
		{
			Player.OnVersionChanged -= onChanged;
		}
	}

	[Fact]
	public void ExpPastTheThresholdRaisesLevelAndPaysItsReward()
	{
		Game.Start();
		var items = Player.Current.Items;
		int coins = (int)items.Coins.Count;
		int reward = PlayerExperience.instance.levels[1].reward.Where(i => i.id == ItemDatabase.instance.basicCurrencyId).Sum(i => i.Count);
		// One exp short of maxExp leaves level 1; the single exp added next reaches the threshold,
		// pays the coins in levels[1].reward and leaves the exp count at 0.
		items.AddItem(ItemDatabase.instance.expId, PlayerExperience.maxExp - 1);
		Assert.Equal(1, Player.Current.level);

		items.AddItem(ItemDatabase.instance.expId, 1);
		Assert.Equal(2, Player.Current.level);
		Assert.Equal(coins + reward, (int)items.Coins.Count);
		Assert.Equal(0, items.ItemCount(ItemDatabase.instance.expId));
	}

	// A handler made for any event (here the level-up) runs the queued action when the event is raised.
	[Fact]
	public void HandlerMadeForAnEventRunsItsActionWhenTheEventIsRaised()
	{
		Game.Start();
		bool ran = false;
		// Delegates.Make gets the event's EventInfo and a parameterless action; the cast to
		// Action<Player> requires the delegate it returns to match the event's type.
		var handler = (Action<Player>)Delegates.Make(typeof(Player).GetEvent("OnLevelUp"), () => ran = true);
		Player.OnLevelUp += handler;
		try
		{
			Player.Current.Items.AddItem(ItemDatabase.instance.expId, PlayerExperience.maxExp);
		}
		finally
		{
			Player.OnLevelUp -= handler;
		}
		Assert.True(ran);
	}
}
