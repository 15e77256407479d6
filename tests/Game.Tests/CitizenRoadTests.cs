using Mimenia.SDK;
using Mimenia.SDK.Entities;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Xunit;

public class CitizenRoadTests
{
	private const int DecorationTab = 3;
	private const int RoadTab = 4;

	// The builders keep their save hooks in a static list that a new process starts empty.
	private static void Start(bool fresh = true)
	{
		foreach (var key in new[] { "fence", "path", "road" })
			PlayerData.SerializationUnsubscribe(key);
		Game.Start(fresh);
		if (fresh)
		{
			EngineHost.Find("Tutorials/Welcome").GetComponent<Mimenia.SDK.Tutorial.Tutorial>().Stop();
			Game.Run(0.5f);
		}
	}

	private static void Click(GameObject target)
	{
		Assert.True(EventSystemStandIn.Click(target), target.name);
		Game.Run(0.5f);
	}

	private static void Tap(GameObject target)
	{
		GameCamera.instance.Tap(target);
		Game.Run(0.5f);
	}

	// Opens the shop on a tab and drags the item out onto the map.
	private static void Buy(int tab, string item, Vector3 point)
	{
		Click(EngineHost.Find("GUI/UIMainInterface/shopButton"));
		Click(EngineHost.Find("GUI/ShopWindow/tabs").transform.GetChild(tab).gameObject);
		var shopItem = EngineHost.Find("GUI/ShopWindow/scroller/items/Shop: " + item);
		Assert.NotNull(shopItem);
		Program.Drag(shopItem, point);
		Game.Run(0.5f);
	}

	private static int Coins
	{
		get { return Player.Current.Items.Coins.Count; }
	}

	private static int Tiles(string tool)
	{
		return EngineHost.Find(tool).transform.childCount;
	}

	[Fact]
	public void RoadFromTheShopIsPaidPerTileAndKeptAfterReload()
	{
		Start();
		int coins = Coins;
		Buy(RoadTab, "Highway", new Vector3(3f, 0f, 8f));
		Assert.Equal(0, Tiles("TheRoad"));
		Tap(Map.instance.CurrenltyDragged.gameObject);

		Assert.Equal(1, Tiles("TheRoad"));
		Assert.Equal(coins - 5, Coins);
		Assert.Equal(Mimenia.SDK.Road.TheRoad.RoadTag, AstarPath.active.astarData.gridGraph.GetNearest(new Vector3(3f, 0f, 8f)).Tag);

		EngineHost.Quit();
		Start(false);
		Assert.Equal(1, Tiles("TheRoad"));
		Assert.Equal(Mimenia.SDK.Road.TheRoad.RoadTag, AstarPath.active.astarData.gridGraph.GetNearest(new Vector3(3f, 0f, 8f)).Tag);
	}

	[Fact]
	public void RoadPieceGivenUpOrDroppedOnARoadLaysAndCostsNothing()
	{
		Start();
		Buy(RoadTab, "Highway", new Vector3(3f, 0f, 8f));
		Tap(EngineHost.Find("Players/Player/Entities/TownHall"));
		Assert.Null(Map.instance.CurrenltyDragged);
		Assert.Equal(0, Tiles("TheRoad"));

		Buy(RoadTab, "Highway", new Vector3(3f, 0f, 8f));
		Tap(Map.instance.CurrenltyDragged.gameObject);
		int coins = Coins;
		Buy(RoadTab, "Highway", new Vector3(3f, 0f, 8f));
		Assert.Null(Map.instance.CurrenltyDragged);
		Assert.Equal(1, Tiles("TheRoad"));
		Assert.Equal(coins, Coins);
	}

	[Fact]
	public void FenceFromTheShopRingsTheHouseIsKeptAfterReloadAndGoesOnATap()
	{
		Start();
		int coins = Coins;
		Buy(DecorationTab, "Fence", EngineHost.Find("Players/Player/Entities/House").transform.position);
		int tiles = Tiles("HouseFenceBuilder");
		Assert.True(tiles > 1);
		Assert.Equal(coins - 30, Coins);

		EngineHost.Quit();
		Start(false);
		Assert.Equal(tiles, Tiles("HouseFenceBuilder"));

		Tap(EngineHost.Find("HouseFenceBuilder/Fence(Clone)"));
		Click(EngineHost.Find("HouseFenceBuilder/DeleteButton/delete"));
		Assert.Equal("delete_fence", EngineHost.Find("GUI/UIConfirmAction/text").GetComponent<Text>().text);
		Click(EngineHost.Find("GUI/UIConfirmAction/yesButton"));
		Game.Run(0.5f);
		Assert.Equal(1, Tiles("HouseFenceBuilder"));
		Assert.False(EngineHost.Find("HouseFenceBuilder/DeleteButton").activeSelf);
	}

	[Fact]
	public void PopulationCountsTheResidentsOfTheHouses()
	{
		Start();
		int houses = Player.Current.Entities.GetEntities<EntityHouse>().Count;
		Assert.True(houses > 0);
		Assert.Equal(4 * houses, Player.Current.Population.Value);
		Assert.Equal((4 * houses).ToString(), EngineHost.Find("GUI/UIMainInterface/peopleCount").GetComponent<Text>().text);
	}
}
