/*
 * Plays the town through the host to check roads, fences, paths, house income, walking citizens
 * and population. Each test starts with Start, then acts through three helpers: Click for UI
 * objects, Tap for world objects, and Buy, which opens the shop on a tab and drags the named item
 * onto a map point. Every action is followed by half a second of frames, so the game has taken the
 * input before the test reads coins, child counts or the pathfinding grid's node tags. Persistence
 * is checked by quitting and calling Start(false), which loads the save of the last fresh start.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Xunit;

public class CitizenRoadTests
{
	/// <summary>
	/// Child indexes under the shop's tabs object that Buy clicks; if the tab order changes, Buy
	/// opens the wrong list and the shop item lookup fails.
	/// </summary>
	private const int DecorationTab = 3;
	private const int RoadTab = 4;

	/// <summary>
	/// A fresh start uses a new save folder and stops the welcome tutorial. With false, the last
	/// folder is reused so the saved city loads, and the tutorial is left alone.
	/// </summary>
	private static void Start(bool fresh = true)
	{
		Game.Start(fresh);
		if (fresh)
		{
			// Half a second of frames after stopping the tutorial lets the stop take effect before
			// the test acts.
			EngineHost.Find("Tutorials/Welcome").GetComponent<Mimenia.SDK.Tutorial.Tutorial>().Stop();
			Game.Run(0.5f);
		}
	}

	private static void Click(GameObject target)
	{
		// The host's click returns false when the object takes no click. The object's name becomes
		// the assertion message, so a failed click names its target.
		Assert.True(EventSystemStandIn.Click(target), target.name);
		Game.Run(0.5f);
	}

	private static void Tap(GameObject target)
	{
		// A tap goes through the game camera, as a touch on a world object does, not through the
		// UI event system.
		GameCamera.instance.Tap(target);
		Game.Run(0.5f);
	}

	// Opens the shop on a tab and drags the item out onto the map.
	private static void Buy(int tab, string item, Vector3 point)
	{
		Click(EngineHost.Find("GUI/UIMainInterface/shopButton"));
		Click(EngineHost.Find("GUI/ShopWindow/tabs").transform.GetChild(tab).gameObject);
		// Shop rows are named "Shop: " followed by the entity name; a missing row fails here
		// rather than in the drag.
		var shopItem = EngineHost.Find("GUI/ShopWindow/scroller/items/Shop: " + item);
		Assert.NotNull(shopItem);
		// For a road the drag does not lay anything yet: the piece stays as the map's
		// CurrenltyDragged until it is tapped.
		Program.Drag(shopItem, point);
		Game.Run(0.5f);
	}

	private static int Coins
	{
		// Read before and after an action; the tests assert on the difference.
		get { return Player.Current.Items.Coins.Count; }
	}

	private static int Tiles(string tool)
	{
		// Counts the direct children of the named object. For the fence builder this includes its
		// DeleteButton, which is why a cleared fence still counts 1.
		return EngineHost.Find(tool).transform.childCount;
	}

	[Fact]
	public void RoadFromTheShopIsPaidPerTileAndKeptAfterReload()
	{
		Start();
		int coins = Coins;
		Buy(RoadTab, "Highway", new Vector3(3f, 0f, 8f));
		// The bought Highway is only held: no tile exists until the dragged piece is tapped. That
		// tap lays one tile and takes 5 coins.
		Assert.Equal(0, Tiles("TheRoad"));
		Tap(Map.instance.CurrenltyDragged.gameObject);

		Assert.Equal(1, Tiles("TheRoad"));
		Assert.Equal(coins - 5, Coins);
		// GetNearest finds the grid node under the point; its Tag must be the road tag for
		// pathfinding to treat the tile as road.
		Assert.Equal(Mimenia.SDK.Road.TheRoad.RoadTag, AstarPath.active.astarData.gridGraph.GetNearest(new Vector3(3f, 0f, 8f)).Tag);

		// The tile and the node tag must both come back from the save, not from the running scene.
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
		// Tapping elsewhere, here the town hall, gives the held piece up: the map holds nothing
		// and no tile was laid.
		Tap(EngineHost.Find("Players/Player/Entities/TownHall"));
		Assert.Null(Map.instance.CurrenltyDragged);
		Assert.Equal(0, Tiles("TheRoad"));

		Buy(RoadTab, "Highway", new Vector3(3f, 0f, 8f));
		Tap(Map.instance.CurrenltyDragged.gameObject);
		int coins = Coins;
		// A Highway dropped on the tile already laid is not held, adds no tile and costs nothing
		// against the coins read after the first.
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
		// Dropping the fence on the house's position rings it with more than one child under the
		// builder, for 30 coins.
		Buy(DecorationTab, "Fence", EngineHost.Find("Players/Player/Entities/House").transform.position);
		int tiles = Tiles("HouseFenceBuilder");
		Assert.True(tiles > 1);
		Assert.Equal(coins - 30, Coins);

		EngineHost.Quit();
		Start(false);
		Assert.Equal(tiles, Tiles("HouseFenceBuilder"));

		// A tap on a fence piece shows the builder's delete button. Its confirm window reads
		// delete_fence, and yes removes the pieces.
		Tap(EngineHost.Find("HouseFenceBuilder/Fence(Clone)"));
		Click(EngineHost.Find("HouseFenceBuilder/DeleteButton/delete"));
		Assert.Equal("delete_fence", EngineHost.Find("GUI/UIConfirmAction/text").GetComponent<Text>().text);
		Click(EngineHost.Find("GUI/UIConfirmAction/yesButton"));
		Game.Run(0.5f);
		// The one child left is the delete button, which is now hidden.
		Assert.Equal(1, Tiles("HouseFenceBuilder"));
		Assert.False(EngineHost.Find("HouseFenceBuilder/DeleteButton").activeSelf);
	}

	[Fact]
	public void FenceBuilderLetsGoOfTheCameraWhenDestroyed()
	{
		Start();
		var builder = Mimenia.SDK.Fences.HouseFenceBuilder.Instance;
		Object.Destroy(builder.gameObject);
		Game.Run(0.1f);
		// OnClick is a private static delegate on GameCamera, read by reflection. A null field
		// means no handlers, hence the empty array.
		var clicks = (System.Delegate)typeof(GameCamera).GetField("OnClick", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
		Assert.DoesNotContain(clicks?.GetInvocationList() ?? new System.Delegate[0], h => h.Target == builder);
	}

	[Fact]
	public void HouseYieldsTheNearbyFountainsAndItsFencesCoinBonus()
	{
		Start();
		var house = EngineHost.Find("Players/Player/Entities/House");
		// Thirty seconds let the house's income build up. A tap then collects 11 coins in the
		// starting town; after fencing, the next 30 seconds give 12.
		Game.Run(30f);
		int coins = Coins;
		Tap(house);
		Assert.Equal(coins + 11, Coins);

		Buy(DecorationTab, "Fence", house.transform.position);
		Game.Run(30f);
		coins = Coins;
		Tap(house);
		Assert.Equal(coins + 12, Coins);
	}

	[Fact]
	public void NewHouseGetsAPathToTheNearestRoad()
	{
		Start();
		Buy(RoadTab, "Highway", new Vector3(6f, 0f, -6f));
		Tap(Map.instance.CurrenltyDragged.gameObject);
		// The house four units from the road at (6, 0, -6) gets two path tiles, and the node at
		// (5, 0, -6) carries the path tag.
		Buy(0, "House", new Vector3(2f, 0f, -6f));

		Assert.Equal(2, Tiles("Path"));
		Assert.Equal(Mimenia.SDK.Road.Path.PathTag, AstarPath.active.astarData.gridGraph.GetNearest(new Vector3(5f, 0f, -6f)).Tag);
	}

	[Fact]
	public void CitizenWalksTheGridFromBuildingToBuilding()
	{
		Start();
		var citizen = Player.Current.Entities.GetEntities<EntityCitizen>()[0];
		EntityBase target = null;
		int reached = 0;
		bool onGrid = false;
		// Polls every quarter second, for at most 240 polls (60 seconds) or until two targets are
		// reached.
		for (int i = 0; i < 240 && reached < 2; i++)
		{
			Game.Run(0.25f);
			var view = citizen.ViewObject;
			// onGrid stays true once any poll finds the view's NavAgent moving.
			onGrid |= view != null && view.GetComponent<NavAgent>().IsMoving();
			if (view != null && citizen.Target != null)
				target = citizen.Target;
			else if (target != null)
			{
				// When the citizen's target clears, it counts as reached if the view is gone or
				// lies within 3 units of the target. Clearing target afterwards counts each target
				// once.
				if (view == null || (view.transform.position - target.ViewObjectPosition).magnitude < 3f)
					reached++;
				target = null;
			}
		}
		Assert.True(onGrid);
		Assert.Equal(2, reached);
	}

	[Fact]
	public void CitizenKeepsToTheRoadBetweenItsPoints()
	{
		Start();
		// Lays five road tiles, x = -2 to 2, along z = -6.
		for (int x = -2; x <= 2; x++)
		{
			Buy(RoadTab, "Highway", new Vector3(x, 0f, -6f));
			Tap(Map.instance.CurrenltyDragged.gameObject);
		}
		// The town's own walkers stay out of the way.
		EngineHost.Find("Players/Player/Entities/Citizen").SetActive(false);
		EngineHost.Find("Players/Player/Entities/Tourist").SetActive(false);
		// Two Citizen prefab units sit two rows above the road, at z = -4, and head in opposite
		// directions between x = -2 and x = 2.
		var unit = Object.Instantiate(EntityDatabase.instance["Citizen"].prefab, new Vector3(-2f, 0f, -4f), Quaternion.identity).GetComponent<TownUnit>();
		unit.Move(new Vector3(2f, 0f, -4f));
		// One coming the other way along the road: they meet head-on and pass each other.
		var other = Object.Instantiate(EntityDatabase.instance["Citizen"].prefab, new Vector3(2f, 0f, -4f), Quaternion.identity).GetComponent<TownUnit>();
		other.Move(new Vector3(-2f, 0f, -4f));
		bool onRoad = false;
		// Steps of 0.05 s for at most 10 seconds, until both stop. onRoad records the first unit
		// dropping below z = -5.5 onto the road row instead of walking straight along z = -4.
		for (int i = 0; i < 200 && (unit.IsMoving || other.IsMoving); i++)
		{
			Game.Run(0.05f);
			onRoad |= unit.transform.position.z < -5.5f;
		}
		Assert.True(onRoad);
		// Both must end within 0.1 of their targets, so meeting head-on blocked neither.
		Assert.True((unit.transform.position - new Vector3(2f, 0f, -4f)).magnitude < 0.1f);
		Assert.True((other.transform.position - new Vector3(-2f, 0f, -4f)).magnitude < 0.1f);
	}

	[Fact]
	public void PopulationCountsTheResidentsOfBuiltHouses()
	{
		Start();
		var people = EngineHost.Find("GUI/UIMainInterface/peopleCount").GetComponent<Text>();
		// The starting town counts four residents, and the HUD's peopleCount text matches.
		Assert.Equal(4, Player.Current.Population.Value);
		Assert.Equal("4", people.text);

		// A new house adds no residents on being placed. After 11 seconds a tap on it adds four,
		// making 8.
		Buy(0, "House", new Vector3(2f, 0f, -6f));
		Assert.Equal(4, Player.Current.Population.Value);
		Game.Run(11f);
		// The host names the second house of the city by its number.
		Tap(EngineHost.Find("Players/Player/Entities/House#2"));
		Game.Run(5f);
		Assert.Equal(8, Player.Current.Population.Value);
		Assert.Equal("8", people.text);
	}
}
