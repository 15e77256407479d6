/*
 * Plays map features through the shared Game helpers: clickers, dropped items, a stone cleared
 * with an axe or gems, the repairable mill, the dog, and area unlocking, several checked again
 * after Reload. Set fixes an item count, Entity finds the first entity by its data name, and
 * Opened asks the GUI manager whether a window type is open. One test starts the game on a copied,
 * edited data folder chosen through the GAME_DATA_PATH environment variable.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;

using UnityEngine;
using UnityEngine.EventSystems;

using Xunit;

using static Game;

public class MapFeatureTests
{
	/// <summary>
	/// Removes the whole current count, then adds count, so the result is exactly count. For
	/// example, Set("coins", 100) with 1000 held removes 1000 and adds 100.
	/// </summary>
	private static void Set(string item, int count)
	{
		var id = ItemDatabase.instance.entries.Find(e => e.name == item).id;
		Player.Current.Items.RemoveItem(id, Count(item));
		Player.Current.Items.AddItem(id, count);
	}

	private static T Entity<T>(string name) where T : EntityBase
	{
		// Returns null when no entity has the name, which is how the tests see a cleared stone.
		// The cast throws if the named entity is of another type.
		return (T)Player.Current.Entities.GetEntities().FirstOrDefault(e => e.EntityData.name == name);
	}

	private static bool Opened<T>() where T : WindowBase
	{
		return GUIManager.Instance.GetWindow<T>().IsOpened;
	}

	private static Area Area1
	{
		get { return AreaManager.GetArea(1); }
	}

	[Fact]
	public void ClickerOnUnlockedAreaIsCollectedByATapAndItsClickCounted()
	{
		StartPlaying();
		var clicker = ClickerObject.Existing.Single();
		// The single clicker lies inside area 0. A tap adds 10 coins and one click to its group,
		// and a second later the clicker is gone.
		Assert.True(AreaManager.GetArea(0).IsInside(clicker.transform.position));
		int coins = Count("coins");

		Tap("ClickerManager/ClickerArea/Clicker");
		Assert.Equal(coins + 10, Count("coins"));
		Assert.Equal(1, Player.Current.Clickers.GetClicks(clicker.Group));
		Game.Run(1f);
		Assert.Empty(ClickerObject.Existing);

		Reload();
		Assert.Equal(coins + 10, Count("coins"));
	}

	// A map whose clicker area holds at most three of its group's four kinds of clicker, whose clicks come back at once.
	[Fact]
	public void ClickerAreaSpawnsUpToItsMaxCountAndAClickWithNoRestoreTimeComesBack()
	{
		// Copies the data folder's files into a temporary folder and edits map.json by exact text.
		// Restore speed 60 and limit 3 become 0 and 5, and one clicker entry becomes four, so the
		// JSON spacing must match for Replace to change anything.
		string data = Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		foreach (string file in Directory.GetFiles(GameStart.FindDataFolder()))
			File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
		string map = Path.Combine(data, "map.json");
		File.WriteAllText(map, File.ReadAllText(map).Replace("\"restoreSpeed\": 60, \"Limit\": 3", "\"restoreSpeed\": 0, \"Limit\": 5")
			.Replace("\"Clickers\": [ {} ]", "\"Clickers\": [ {}, {}, {}, {} ]"));
		// The variable is cleared in finally, so later starts in this process read the normal data
		// even if this start throws.
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
		try
		{
			StartPlaying();
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
		}
		// Three exist although the limit is now 5 and the group has four kinds, so the area's own
		// maximum of three decides.
		Assert.Equal(3, ClickerObject.Existing.Count);

		var group = ClickerObject.Existing[0].Group;
		GameCamera.instance.Tap(ClickerObject.Existing[0].gameObject);
		Assert.Equal(1, Player.Current.Clickers.GetClicks(group));
		// The minute's check of clicks that came back ends.
		Assert.True(Task.Run(() => Game.Run(61f)).Wait(TimeSpan.FromSeconds(60)));
		Assert.Equal(0, Player.Current.Clickers.GetClicks(group));
	}

	// The inspector's depth offset moves a turned object along the camera's view, one unit away from it.
	[Fact]
	public void DepthOffsetMovesATurnedObjectAlongTheView()
	{
		Game.Start();
		var target = new GameObject("target");
		// The object is turned 90 degrees about y, yet the offset puts it at the camera's forward
		// vector, one unit along the view rather than along its own axis.
		target.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		target.AddComponent<DepthOffset>().Apply = true;
		Assert.True((target.transform.position - Camera.main.transform.forward).magnitude < 0.001f);
	}

	[Fact]
	public void DroppedItemStaysOverReloadAndATapPicksItUp()
	{
		StartPlaying();
		// An axe dropped at (2, 0, -3) is the only item object after reload, at the same place.
		ItemObject.Create(new Item(ItemDatabase.instance.entries.Find(e => e.name == "axe").id, 1), new Vector3(2f, 0f, -3f));
		Reload();
		var dropped = ItemObject.Items.Single();
		Assert.Equal(new Vector3(2f, 0f, -3f), dropped.transform.position);
		int axes = Count("axe");

		Game.Run(0.5f);
		GameCamera.instance.Tap(dropped.gameObject);
		Assert.Equal(axes + 1, Count("axe"));
		Assert.Empty(ItemObject.Items);
	}

	[Fact]
	public void DraggingTheAxeOntoTheStoneClearsIt()
	{
		StartPlaying();
		var stone = Entity<EntityGarbage>("Stone");
		Tap("Players/Player/Entities/Stone");
		Assert.True(Opened<UIGarbageInterface>());

		// Dragging the garbage window's row onto the stone uses an axe: the count ends at 1, the
		// stone entity is gone and the window closes.
		Program.Drag(EngineHost.Find("GUI/UIGarbageInterface/RecieptItems/prefab(Clone)"), stone.ViewObjectPosition);
		Game.Run(1f);
		Assert.Equal(1, Count("axe"));
		Assert.Null(Entity<EntityGarbage>("Stone"));
		Assert.False(Opened<UIGarbageInterface>());

		Reload();
		Assert.Null(Entity<EntityGarbage>("Stone"));
	}

	[Fact]
	public void WithoutTheAxeTheDragOffersToBuyItAndBuyingClearsTheStone()
	{
		StartPlaying();
		// With no axes the drag opens need-resources and the stone stays; ok pays one gem and
		// clears it.
		Set("axe", 0);
		var stone = Entity<EntityGarbage>("Stone");
		Tap("Players/Player/Entities/Stone");
		Program.Drag(EngineHost.Find("GUI/UIGarbageInterface/RecieptItems/prefab(Clone)"), stone.ViewObjectPosition);
		Game.Run(0.5f);
		Assert.True(Opened<UINeedResourcesInterface>());
		Assert.NotNull(Entity<EntityGarbage>("Stone"));
		int gems = Count("gems");

		Click("GUI/UINeedResourcesInterface/okButton");
		Game.Run(1f);
		Assert.Equal(gems - 1, Count("gems"));
		Assert.Null(Entity<EntityGarbage>("Stone"));
	}

	[Fact]
	public void RepairingTheMillTakesItsItemsThenATapClaimsTheReward()
	{
		StartPlaying();
		var mill = Entity<EntityRepairable>("OldMill");
		int coins = Count("coins");
		Tap("Players/Player/Entities/OldMill");
		// The repair takes 50 coins at once. After 21 seconds a tap completes it and raises the
		// level, and after reload a tap opens no need-item window.
		Click("GUI/UIDefaultNeedItem/okButton");
		Assert.Equal(coins - 50, Count("coins"));
		Assert.True(mill.IsRepairing);

		Game.Run(21f);
		int level = Player.Current.level;
		Tap("Players/Player/Entities/OldMill");
		Assert.True(mill.IsRepaired);
		Assert.False(mill.IsRepairing);
		Assert.True(Player.Current.level > level);

		Reload();
		Assert.True(Entity<EntityRepairable>("OldMill").IsRepaired);
		Tap("Players/Player/Entities/OldMill");
		Assert.False(Opened<UIDefaultNeedItem>());
	}

	[Fact]
	public void TamingTheDogTakesTheGoodsAndSurvivesReload()
	{
		StartPlaying();
		var dog = Entity<EntityPet>("Dog");
		Tap("Players/Player/Entities/Dog");
		Assert.True(Opened<UITamePets>());
		// Taming leaves 15 goods; a tap eleven seconds later completes it.
		Click("GUI/UITamePets/okButton");
		Assert.Equal(15, Count("goods"));
		Assert.True(dog.IsRepairing);

		Game.Run(11f);
		Tap("Players/Player/Entities/Dog");
		Assert.True(dog.IsRepaired);

		Reload();
		Assert.True(Entity<EntityPet>("Dog").IsRepaired);
	}

	[Fact]
	public void TappingTheBorderAndPayingUnlocksTheArea()
	{
		StartPlaying();
		Assert.False(Area1.Unlocked);
		Assert.True(Area1.gameObject.activeSelf);
		int coins = Count("coins");

		// Paying 500 coins marks Area1 unlocked, deactivates its object and adds it to
		// AreasUnlocked, all kept over reload.
		Tap("AreaManager/Area1");
		Assert.True(Opened<UIExtendAreaInterface>());
		Click("GUI/UIExtendAreaInterface/okButton");
		Assert.Equal(coins - 500, Count("coins"));
		Assert.True(Area1.Unlocked);
		Assert.False(Area1.gameObject.activeSelf);
		Assert.Contains(Area1, AreaManager.instance.AreasUnlocked);

		Reload();
		Assert.True(Area1.Unlocked);
		Assert.False(Area1.gameObject.activeSelf);
	}

	[Fact]
	public void UnlockWithoutThePriceIsRefused()
	{
		StartPlaying();
		// With 100 coins and no gems, ok leads to need-resources and then the bank, and nothing is
		// paid.
		Set("coins", 100);
		Set("gems", 0);
		Tap("AreaManager/Area1");
		Assert.True(Opened<UIExtendAreaInterface>());
		Click("GUI/UIExtendAreaInterface/okButton");
		Assert.True(Opened<UINeedResourcesInterface>());
		Click("GUI/UINeedResourcesInterface/okButton");
		Assert.True(Opened<UIBank>());
		Assert.False(Area1.Unlocked);
		Assert.Equal(100, Count("coins"));

		// With the area's Level raised to 5, a tap no longer opens the unlock window.
		Area1.Level = 5;
		GUIManager.Instance.CloseAllWindows(true);
		Tap("AreaManager/Area1");
		Assert.False(Opened<UIExtendAreaInterface>());
	}
}
