/*
 * Drives the game through its own interface and checks buildings from purchase to sale. Each test
 * starts a game, acts by tapping map objects, clicking GUI paths and dragging objects or shop
 * items to map points, then asserts on the player's entities, item counts and open windows. Every
 * action is followed by Game.Run, so frames pass before anything is checked. Reload is called
 * partway through most tests to show that a change outlives reloading the game.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Fences;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Xunit;

using static Game;

// Buildings: bought in the shop and built, producing, collected, sped up, paid for with gems, moved, stored, sold.
public class BuildingTests
{
	private const string House = "Players/Player/Entities/House";
	private const string Farm = "Players/Player/Entities/WheatFarm";
	private const string Bakery = "Players/Player/Entities/Bakery";
	/// <summary>
	/// The clone of the recipe prefab in the production window; letting it go on a producer's map
	/// point starts that recipe there.
	/// </summary>
	private const string Recipe = "GUI/UIProductionInterface/RecieptItems/prefab(Clone)";

	/// <summary>
	/// EntityBuilder is left out, so a building still being built is not counted among finished
	/// ones of the same name.
	/// </summary>
	private static List<EntityBase> Entities(string name)
	{
		return Player.Current.Entities.GetEntities().FindAll(e => !(e is EntityBuilder) && e.EntityData.name == name);
	}

	/// <summary>
	/// Single throws unless exactly one entity matches, so this also asserts that the name is
	/// unique on the map.
	/// </summary>
	private static T Entity<T>(string name) where T : EntityBase
	{
		return (T)Entities(name).Single();
	}

	private static List<EntityBuilder> Builders()
	{
		return Player.Current.Entities.GetEntities().OfType<EntityBuilder>().ToList();
	}

	/// <summary>
	/// Only house-category entities in storage are counted.
	/// </summary>
	private static int Stored()
	{
		return Player.Current.Entities.GetEntitiesInStorage(EntityCategory.House).Count;
	}

	private static bool Opened<T>() where T : WindowBase
	{
		return GUIManager.IsWindowOpened<T>();
	}

	private static void Tap(GameObject target)
	{
		// Half a second of game time lets the window or reaction the tap causes appear before
		// anything is asserted.
		GameCamera.instance.Tap(target);
		Game.Run(0.5f);
	}

	private static void Drag(string path, Vector3 point)
	{
		Program.Drag(EngineHost.Find(path), point);
		Game.Run(0.5f);
	}

	// The point of the map under a button of the main interface.
	private static Vector3 Under(string button)
	{
		// The button's transform position is used as a screen point, which matches only while
		// world and screen coordinates are the same; the building is then let go over that button.
		return GameCamera.instance.ScreenPointToNavCoord(EngineHost.Find("GUI/UIMainInterface/houseButtonPanel/" + button).transform.position);
	}

	[Fact]
	public void ShopBuildingIsPaidBuiltOnTheMapAndStandsAfterItsTimer()
	{
		StartPlaying();
		int coins = Count("coins");
		int exp = Count("exp");
		// Let go on the town hall, the piece stays in hand; the next one from the shop takes its place.
		Click("GUI/UIMainInterface/shopButton");
		Drag("GUI/ShopWindow/scroller/items/Shop: House", new Vector3(0f, 0f, 0f));
		Assert.NotNull(Map.instance.CurrenltyDragged);
		Click("GUI/UIMainInterface/shopButton");
		// A drop at (2, 0, -6) puts the builder at (2.5, 0, -5.5); only one house is paid for, 100
		// coins.
		Drag("GUI/ShopWindow/scroller/items/Shop: House", new Vector3(2f, 0f, -6f));
		Assert.Equal(coins - 100, Count("coins"));
		Assert.Equal(new Vector3(2.5f, 0f, -5.5f), Builders().Single().ViewObjectPosition);

		// The builder outlives the reload; tapping it shows its progress window.
		Reload();
		Tap(Builders().Single().ViewGameObject);
		Assert.True(Opened<UIProgressInterface>());
		// After 12 seconds a tap finishes the building; 5 seconds later there are two houses, the
		// starting one and the new one, and 5 exp more.
		Game.Run(12f);
		Tap(Builders().Single().ViewGameObject);
		Game.Run(5f);
		Assert.Empty(Builders());
		Assert.Equal(2, Entities("House").Count);
		Assert.Equal(exp + 5, Count("exp"));

		// After a second reload the coins are still 100 down.
		Reload();
		Assert.Equal(2, Entities("House").Count);
		Assert.Equal(coins - 100, Count("coins"));
	}

	[Fact]
	public void PurchaseWithTooFewCoinsAsksForGemsAndDeclinedBuysNothing()
	{
		StartPlaying();
		// Exactly 50 coins are left, under the house's price of 100.
		Player.Current.Items.RemoveItem(Player.Current.Items.Coins.id, Count("coins") - 50);
		Click("GUI/UIMainInterface/shopButton");
		Drag("GUI/ShopWindow/scroller/items/Shop: House", new Vector3(2f, 0f, -6f));
		Assert.True(Opened<UINeedResourcesInterface>());
		// Closing the window spends nothing: the coins stay at 50 and no builder is placed.
		Click("GUI/UINeedResourcesInterface/closeButton");
		Assert.Equal(50, Count("coins"));
		Assert.Empty(Builders());
		Assert.Single(Entities("House"));
	}

	[Fact]
	public void RecipeStartsOnTheProducerAndABoughtSlotQueuesMoreUntilTheQueueIsFull()
	{
		StartPlaying();
		var farm = Entity<EntityFarm>("WheatFarm");
		int coins = Count("coins");
		int gems = Count("gems");
		Tap(farm.ViewGameObject);
		// Letting the recipe go at (0, 0, 6) starts it on the farm for 5 coins.
		Drag(Recipe, new Vector3(0f, 0f, 6f));
		Assert.True(farm.IsWorking());
		Assert.Equal(coins - 5, Count("coins"));

		Tap(farm.ViewGameObject);
		// A second queue slot costs 10 gems and lets a second job wait behind the first.
		Click("GUI/UIProductionInterface/taskPanel/slots1/speedUpButtonHolder/speedUpButton");
		Assert.Equal(gems - 10, Count("gems"));
		Assert.Equal(2, farm.jobs.GetQueueSlots());
		Tap(farm.ViewGameObject);
		Drag(Recipe, new Vector3(0f, 0f, 6f));
		Assert.Equal(2, farm.jobs.GetJobs().Count);

		// After a reload the next job queues behind the last one.
		Reload();
		farm = Entity<EntityFarm>("WheatFarm");
		Assert.Equal(2, farm.jobs.GetQueueSlots());
		// Of these two drags only one is taken: there are 3 jobs and 3 × 5 = 15 coins spent, one
		// job more than the two queue slots.
		for (int i = 0; i < 2; i++)
		{
			Tap(farm.ViewGameObject);
			Drag(Recipe, new Vector3(0f, 0f, 6f));
		}
		var jobs = farm.jobs.GetJobs().ToArray();
		Assert.Equal(3, jobs.Length);
		Assert.Equal(coins - 15, Count("coins"));
		// The gaps between ending times are equal, so the job queued after the reload starts when
		// the one before it ends.
		Assert.Equal(jobs[1].endingTime - jobs[0].endingTime, jobs[2].endingTime - jobs[1].endingTime);
	}

	[Fact]
	public void ReadyProductionIsCollectedFromItsBubbleWithExp()
	{
		StartPlaying();
		var farm = Entity<EntityFarm>("WheatFarm");
		Tap(farm.ViewGameObject);
		Drag(Recipe, new Vector3(0f, 0f, 6f));
		// 16 seconds are enough for the wheat job to finish; the ready state must then survive the
		// reload.
		Game.Run(16f);
		Reload();
		int exp = Count("exp");
		Assert.True(Entity<EntityFarm>("WheatFarm").IsReady());
		// Clicking the bubble gives 2 wheat and 2 exp and leaves the farm idle.
		Click(Farm + "/BubbleNode/Bubbles ind/IconBubble");
		Assert.Equal(2, Count("wheat"));
		Assert.Equal(exp + 2, Count("exp"));
		Assert.True(Entity<EntityFarm>("WheatFarm").IsIdle());
	}

	[Fact]
	public void FarmBarnAnimationsFollowTheFarm()
	{
		StartPlaying();
		var animators = EngineHost.Find(Farm).GetComponent<FarmBarnAnimatorsController>().animators;
		// The farm's animators go from idle, to grow 2 seconds after the recipe starts, to ready
		// once it is done, and to harvest after the tap that collects it.
		Assert.All(animators, a => Assert.Equal(FarmBarmAnimState.idle, a.currentState));
		Tap(EngineHost.Find(Farm));
		Drag(Recipe, new Vector3(0f, 0f, 6f));
		Game.Run(2f);
		Assert.All(animators, a => Assert.Equal(FarmBarmAnimState.grow, a.currentState));
		Game.Run(15f);
		Assert.All(animators, a => Assert.Equal(FarmBarmAnimState.ready, a.currentState));
		Tap(EngineHost.Find(Farm));
		Game.Run(2f);
		Assert.All(animators, a => Assert.Equal(FarmBarmAnimState.harvest, a.currentState));
	}

	[Fact]
	public void GemsSpeedUpARunningJobAndTooFewGemsOpenTheBank()
	{
		StartPlaying();
		var house = Entity<EntityHouse>("House");
		int gems = Count("gems");
		// The house is already running a job at the start; its SpeedUpPrice is what the button
		// charges.
		int price = house.jobs.GetCurrentJob().SpeedUpPrice();
		Tap(house.ViewGameObject);
		Assert.True(Opened<UIProgressInterface>());
		Click("GUI/UIProgressInterface/speedUpButton");
		Assert.Equal(gems - price, Count("gems"));
		Assert.False(Opened<UIProgressInterface>());
		Assert.True(house.IsReady());

		// Every gem is removed, so the next speed-up cannot be paid.
		Player.Current.Items.RemoveItem(Player.Current.Items.Gems.id, Count("gems"));
		// The first tap acts on the ready house, after which it works again; the second opens its
		// progress window for the click below.
		Tap(house.ViewGameObject);
		Tap(house.ViewGameObject);
		Click("GUI/UIProgressInterface/speedUpButton");
		// With no gems the bank opens and the job keeps running.
		Assert.True(Opened<UIBank>());
		Assert.True(house.IsWorking());
	}

	[Fact]
	public void MissingResourcesArePaidWithGemsOrTheJobIsLeft()
	{
		StartPlaying();
		var bakery = Entity<EntityBusiness>("Bakery");
		int gems = Count("gems");
		Tap(bakery.ViewGameObject);
		// (6.5, 0, 6.5) is where the recipe is let go on the bakery, which lacks resources for it.
		Drag(Recipe, new Vector3(6.5f, 0f, 6.5f));
		Assert.True(Opened<UINeedResourcesInterface>());
		Click("GUI/UINeedResourcesInterface/closeButton");
		Assert.False(bakery.IsWorking());

		Tap(bakery.ViewGameObject);
		Drag(Recipe, new Vector3(6.5f, 0f, 6.5f));
		// The missing resources are priced at 2 gems, paid by okButton.
		Assert.Equal("2", Text("GUI/UINeedResourcesInterface/priceText"));
		Click("GUI/UINeedResourcesInterface/okButton");
		Assert.Equal(gems - 2, Count("gems"));
		Assert.True(bakery.IsWorking());
	}

	[Fact]
	public void BuildingMovesToAFreePlaceAndStaysWhereItCannotStand()
	{
		StartPlaying();
		// The drop at the origin is refused, so the house stays where it started, at (6.5, 0,
		// 0.5).
		Drag(House, new Vector3(0f, 0f, 0f));
		Assert.Equal(new Vector3(6.5f, 0f, 0.5f), EngineHost.Find(House).transform.position);
		Drag(House, new Vector3(2f, 0f, -6f));
		Assert.Equal(new Vector3(2.5f, 0f, -5.5f), EngineHost.Find(House).transform.position);
		// Off the map's areas there is no ground to stand on.
		Drag(House, new Vector3(30f, 0f, 30f));
		Assert.Equal(new Vector3(2.5f, 0f, -5.5f), EngineHost.Find(House).transform.position);

		// The new place is kept through the reload.
		Reload();
		Assert.Equal(new Vector3(2.5f, 0f, -5.5f), EngineHost.Find(House).transform.position);
	}

	[Fact]
	public void BuildingGoesIntoStorageAndBackOntoTheMapForFree()
	{
		StartPlaying();
		Drag(House, Under("storageButton"));
		// noButton cancels, leaving the house where it stood; okButton moves it into storage.
		Click("GUI/UIMoveBuildingsInStorage/noButton");
		Assert.Equal(new Vector3(6.5f, 0f, 0.5f), EngineHost.Find(House).transform.position);
		Drag(House, Under("storageButton"));
		Click("GUI/UIMoveBuildingsInStorage/okButton");
		Assert.Empty(Entities("House"));
		Assert.Equal(1, Stored());

		Reload();
		Assert.Equal(1, Stored());
		int coins = Count("coins");
		Click("GUI/UIMainInterface/shopButton");
		Click("GUI/ShopWindow/storageButton");
		Click("GUI/ShopWindow/tabs/tab0");
		// A stored building is placed from the storage tab like a shop item, at the same snapped
		// point, at no cost.
		Drag("GUI/ShopWindow/scroller/items/Storage: 0", new Vector3(2f, 0f, -6f));
		Assert.Equal(new Vector3(2.5f, 0f, -5.5f), Entity<EntityHouse>("House").ViewObjectPosition);
		// Exactly one map object named House shows the building brought back from storage.
		Assert.Single(EngineHost.Find("Players/Player/Entities").GetComponentsInChildren<MapObject>(), m => m.name == "House");
		Assert.Equal(0, Stored());
		Assert.Equal(coins, Count("coins"));
	}

	// A save that keeps a fence in storage, in a storage window that shows fences with the decorations: the fence goes
	// round a house for free and leaves the storage.
	[Fact]
	public void FenceFromStorageGoesRoundAHouseForFree()
	{
		StartPlaying();
		var fence = (EntityData)EntityDatabase.instance.entries.Find(e => e.name == "Fence");
		((List<EntityData>)typeof(EntitiesController).GetField("entitiesInStorage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Player.Current.Entities)).Add(fence);
		Reload();
		// The second storage tab is set, through the private Categories array, to list
		// decorations, fences and roads, so the fence shows up there.
		var categories = (StorageCategories[])typeof(UIStorage).GetField("Categories", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(EngineHost.Find("GUI/ShopWindow").GetComponent<UIStorage>());
		categories[1].EntityCategory = new[] { EntityCategory.Decoration, EntityCategory.Fence, EntityCategory.Road };
		int coins = Count("coins");
		Click("GUI/UIMainInterface/shopButton");
		Click("GUI/ShopWindow/storageButton");
		Click("GUI/ShopWindow/tabs/tab1");
		// The fence is let go at the house's position, where it is built round that house.
		Drag("GUI/ShopWindow/scroller/items/Storage: 0", EngineHost.Find(House).transform.position);
		Assert.True(HouseFenceBuilder.Instance.FenceExists(Entity<EntityHouse>("House").ID));
		Assert.Equal(coins, Count("coins"));
		Assert.Equal(0, Player.Current.Entities.storageCount());
	}

	// A cell of a building's table of goods (no building in the data shows one), its drop's picture shown: scaled to
	// it when its scaling is turned on, and made clickable.
	[Fact]
	public void TableCellMadeClickableKeepsItsDropAndFitsItsColliderToItsPicture()
	{
		Game.Start();
		var cell = new GameObject("cell").AddComponent<TableItem>();
		// Reset sets up the cell; scaling is off while the sprite is set and turned on after,
		// which is when the cell scales to its picture.
		cell.Reset();
		cell.AutoScale = false;
		var drop = new EntityDrop();
		cell.Set(drop, Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), Vector2.zero));
		cell.AutoScale = true;
		// A 64 × 64 sprite gives an x scale of 0.8 and, once the cell is clickable, a collider
		// 0.625 wide.
		Assert.Equal(0.8f, cell.transform.localScale.x, 3);
		cell.IsClickable = true;
		Assert.Same(drop, cell.Drop);
		Assert.Equal(0.625f, cell.GetComponent<BoxCollider>().size.x, 3);
	}

	// The finger, holding the house, goes onto or off a button of the house panel, at a point of the screen, and at
	// last lets go where it is.
	private static void DragOver(params (string button, bool enter, Vector3 screen)[] moves)
	{
		GameObject house = EngineHost.Find(House);
		// The mouse is pressed at the house's screen point and the camera is pressed on the house,
		// so the finger holds it.
		EngineHost.SetMouse(GameCamera.instance.camera.WorldToScreenPoint(house.transform.position), true);
		GameCamera.instance.Press(house, house.transform.position);
		foreach (var move in moves)
		{
			EngineHost.SetMouse(move.screen, true);
			// Each move places the pointer, then sends the enter or exit for that button and lets
			// 0.1 seconds pass.
			EventSystemStandIn.Hover(EngineHost.Find("GUI/UIMainInterface/houseButtonPanel/" + move.button), move.enter);
			Game.Run(0.1f);
		}
		// The mouse is let go at its last position, where the house is released.
		EngineHost.SetMouse(Input.mousePosition, false);
		GameCamera.instance.Release(house.transform.position);
		Game.Run(0.5f);
	}

	[Fact]
	public void BuildingLetGoOffTheHouseButtonsStaysAndLetGoOnTheSaleButtonPastTheStorageButtonIsSold()
	{
		StartPlaying();
		Vector3 storage = EngineHost.Find("GUI/UIMainInterface/houseButtonPanel/storageButton").transform.position;
		Vector3 sale = EngineHost.Find("GUI/UIMainInterface/houseButtonPanel/saleButton").transform.position;
		// Let go halfway between the storage button and the screen's corner: nothing is asked.
		DragOver(("storageButton", true, storage), ("storageButton", false, storage / 2f));
		Assert.False(Opened<UIMoveBuildingsInStorage>());

		int coins = Count("coins");
		// The storage button is entered and left, then the sale button entered; only the sale is
		// offered, and okButton sells the house for 75 coins.
		DragOver(("storageButton", true, storage), ("storageButton", false, sale), ("saleButton", true, sale));
		Click("GUI/UISaleBuilding/okButton");
		Assert.Equal(coins + 75, Count("coins"));
		Assert.Empty(Entities("House"));
	}

	[Fact]
	public void SoldBuildingPaysThreeQuartersOfItsPrice()
	{
		StartPlaying();
		int coins = Count("coins");
		Drag(House, Under("saleButton"));
		// 75 is three quarters of the 100 coins the shop charges for a house: 100 × 3 / 4 = 75.
		Assert.Equal("75", Text("GUI/UISaleBuilding/priceText"));
		Click("GUI/UISaleBuilding/okButton");
		Assert.Equal(coins + 75, Count("coins"));
		Assert.Empty(Entities("House"));

		// The sale and its coins are kept through the reload.
		Reload();
		Assert.Empty(Entities("House"));
		Assert.Equal(coins + 75, Count("coins"));
	}
}
