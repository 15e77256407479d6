/*
 * Starts a fresh city and checks the HUD and windows through the GUI manager. The tests cover the
 * counters following item changes, a HUD button opening its window and the backdrop closing it,
 * the shop's tabs, items and storage view, and a bank purchase that credits nothing. Clicks go
 * through the host and wait a second; counters are read as UI Text by path.
 */
using System;
using System.Linq;
using System.Reflection;

using Mimenia.SDK;
using Mimenia.SDK.GUI;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Xunit;

using static Game;

// The HUD and the windows as GameStart joins them under the GUIManager.
public class GuiTests
{
	private static void Start()
	{
		Game.Start();
	}

	private static void Click(string path)
	{
		Assert.True(EventSystemStandIn.Click(EngineHost.Find(path)), path);
		Game.Run(1f);
	}

	[Fact]
	public void HudShowsItemsAndFollowsAChange()
	{
		Start();
		// A fresh city starts at 1000 coins, 10 gems, 20 on the items counter and 0 of 10
		// experience.
		Assert.Equal("1000", Text("GUI/UIMainInterface/coinsCountText"));
		Assert.Equal("10", Text("GUI/UIMainInterface/crystalCountText"));
		Assert.Equal("20", Text("GUI/UIMainInterface/itemsCountText"));
		Assert.Equal("0/10", Text("GUI/UIMainInterface/expSlider/countText"));
		Assert.Equal(Player.Current.Population.Value.ToString(), Text("GUI/UIMainInterface/peopleCount"));

		Player.Current.Items.AddItem(Player.Current.Items.Coins.id, 50);
		Player.Current.Items.AddItem(Player.Current.Items.Experience.id, 4);
		// Five seconds let the counters run up to the new values before they are read.
		Game.Run(5f);
		Assert.Equal("1050", Text("GUI/UIMainInterface/coinsCountText"));
		Assert.Equal("4/10", Text("GUI/UIMainInterface/expSlider/countText"));

		// Coins spent fly off the counter, and no particle stays behind.
		Player.Current.Items.RemoveItem(Player.Current.Items.Coins, 30, null, "test");
		// After five seconds the counter reads 1020 and no AttractedParticles remain under the
		// particles object.
		Game.Run(5f);
		Assert.Equal("1020", Text("GUI/UIMainInterface/coinsCountText"));
		Assert.Empty(EngineHost.Find("particles").GetComponentsInChildren<AttractedParticles>());
	}

	[Fact]
	public void HudButtonOpensItsWindowAndTheBackdropClosesIt()
	{
		Start();
		Click("GUI/UIMainInterface/settingsButton");
		Assert.True(GUIManager.Instance.GetWindow<UISettingsInterface>().IsOpened);
		Assert.True(GUIManager.Instance.AnyWindowsOpened());

		Click("GUI/WindowBackground");
		Assert.False(GUIManager.Instance.AnyWindowsOpened());
		Assert.False(GUIManager.Instance.GetWindow<UISettingsInterface>().gameObject.activeSelf);
	}

	[Fact]
	public void ShopListsDataItemsInTabs()
	{
		Start();
		Click("GUI/UIMainInterface/shopButton");
		var shop = GUIManager.Instance.GetWindow<ShopWindow>();
		var tabs = shop.GetComponentsInChildren<TabItem>();
		// Five tabs: the first lists only House, and the second, once clicked, only Bakery.
		Assert.Equal(5, tabs.Length);
		Assert.Equal(new[] { "House" }, shop.GetComponentsInChildren<ShopItem>().Select(i => i.entity.name));

		Assert.True(EventSystemStandIn.Click(tabs[1].gameObject));
		Game.Run(1f);
		Assert.Equal(new[] { "Bakery" }, shop.GetComponentsInChildren<ShopItem>().Select(i => i.entity.name));

		// The storage view shows four tabs and its progress reads 2/60.
		Click("GUI/ShopWindow/storageButton");
		Assert.Equal(4, shop.GetComponentsInChildren<TabItem>().Length);
		Assert.Equal("2/60", Text("GUI/ShopWindow/storageProgress/count"));
	}

	[Fact]
	public void ShopCountsTheNewItemsOfEveryTab()
	{
		Game.StartPlaying();
		// Level 2 brings a new decoration, in the fourth tab.
		Player.Current.Items.AddItem(Player.Current.Items.Experience.id, 10);
		// Ten experience fills the 0/10 bar of a fresh city. The level-up window is closed before
		// the shop button is clicked.
		Game.Run(5f);
		Click("GUI/UILevelUpInterface/closeButton");
		Click("GUI/UIMainInterface/shopButton");
		Assert.Equal("1", Text("GUI/ShopWindow/tabs/tab3/label"));
		Assert.True(EngineHost.Find("GUI/ShopWindow/newInShopCountTextHolder").activeSelf);
		Assert.Equal("1", Text("GUI/ShopWindow/newInShopCountTextHolder/newInShopCountText"));
	}

	[Fact]
	public void BankPurchaseIsRefusedAndCreditsNothing()
	{
		Start();
		int gems = Player.Current.Items.Gems.Count;
		Click("GUI/UIMainInterface/addCrystalButton");
		var rows = GUIManager.Instance.GetWindow<UIBank>().GetComponentsInChildren<ItemPrefab>();
		Assert.NotEmpty(rows);

		// Clicking the first bank row and waiting two seconds leaves the gems and their counter
		// unchanged.
		Assert.True(EventSystemStandIn.Click(rows[0].gameObject));
		Game.Run(2f);
		Assert.Equal(gems, (int)Player.Current.Items.Gems.Count);
		Assert.Equal(gems.ToString(), Text("GUI/UIMainInterface/crystalCountText"));
	}
}
