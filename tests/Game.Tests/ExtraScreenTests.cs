/*
 * Covers the remaining screens through the shared Game helpers. The local Click and Key wait a
 * full second after the input. OpenExtension reaches the warehouse extension window through the
 * shop and its storage view. The tests check that extending takes axes or falls back to asking for
 * gems, and that hints, the house limit message, the promotion windows, the roulette and the Z key
 * respond.
 */
using System.Linq;

using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Xunit;

using static Game;

// The remaining screens: the warehouse extension, hints, the promotion windows and the developer's hotkeys.
public class ExtraScreenTests
{
	/// <summary>
	/// The first row the extension window builds from its prefab; its countText and ImageButton are
	/// read below.
	/// </summary>
	private const string ExtendItem = "GUI/UIExtendStorageInterface/items/prefab(Clone)";

	private static void Click(string path)
	{
		Assert.True(EventSystemStandIn.Click(EngineHost.Find(path)), path);
		Game.Run(1f);
	}

	/// <summary>
	/// The key goes through the host; a second of frames lets its handler run before the test reads
	/// the camera.
	/// </summary>
	private static void Key(KeyCode key)
	{
		EngineHost.PressKey(key);
		Game.Run(1f);
	}

	// From the storage window to the extension window.
	private static void OpenExtension()
	{
		Click("GUI/UIMainInterface/shopButton");
		Click("GUI/ShopWindow/storageButton");
		Click("GUI/ShopWindow/storageProgress/extendStorageButton");
		Assert.True(GUIManager.IsWindowOpened<UIExtendStorageInterface>());
	}

	[Fact]
	public void WarehouseExtendsForItsItemsAndStaysExtendedAfterReload()
	{
		StartPlaying();
		OpenExtension();
		// Extending takes one of the two axes (Count gives 1) and sets the size to 80. After
		// reload the row reads 1/2.
		Assert.Equal("increase_space 80", Text("GUI/UIExtendStorageInterface/text"));
		Assert.Equal("2/1", Text(ExtendItem + "/countText"));
		Click("GUI/UIExtendStorageInterface/extendButton");
		Assert.Equal(80, Player.Current.Items.Size);
		Assert.Equal(1, Count("axe"));

		Reload();
		Assert.Equal(80, Player.Current.Items.Size);
		OpenExtension();
		Assert.Equal("1/2", Text(ExtendItem + "/countText"));
	}

	[Fact]
	public void WarehouseExtensionWithoutTheItemsAsksForGemsAndKeepsTheSize()
	{
		StartPlaying();
		// With both axes removed, extending opens the need-resources window and the size stays at
		// 60.
		Player.Current.Items.RemoveItem(ItemDatabase.instance.entries.Find(e => e.name == "axe").id, 2);
		OpenExtension();
		Click("GUI/UIExtendStorageInterface/extendButton");
		Assert.True(GUIManager.IsWindowOpened<UINeedResourcesInterface>());
		Assert.Equal(60, Player.Current.Items.Size);
	}

	[Fact]
	public void ItemAndDecorationHintsShowWhatTheyAreAbout()
	{
		StartPlaying();
		OpenExtension();
		Click(ExtendItem + "/ImageButton");
		Assert.True(GUIManager.IsWindowOpened<UIItemHInt>());
		Assert.Equal("Axe", Text("GUI/UIItemHInt/titleText"));

		GUIManager.Instance.CloseAllWindows(true);
		// The fountain is tapped on the map, outside the UI, and its decoration hint's first row
		// reads +10%.
		GameCamera.instance.Tap(EngineHost.Find("Players/Player/Entities/Fountain"));
		Game.Run(1f);
		Assert.True(GUIManager.IsWindowOpened<UIDecorHint>());
		Assert.Equal("+10%", Text("GUI/UIDecorHint/componentsItems/prefab(Clone)/countText"));
	}

	[Fact]
	public void HouseBeyondThePopulationLimitShowsTheNeedPeopleHint()
	{
		StartPlaying();
		// Six houses are dragged from the shop at different points. By the end the need-people
		// message is open and coins stand at 500.
		foreach (var point in new[] { new Vector3(2f, 0f, -6f), new Vector3(-2f, 0f, -6f), new Vector3(6f, 0f, -6f), new Vector3(-8f, 0f, -6f), new Vector3(2f, 0f, -2f), new Vector3(-2f, 0f, -2f) })
		{
			Click("GUI/UIMainInterface/shopButton");
			Program.Drag(EngineHost.Find("GUI/ShopWindow/scroller/items/Shop: House"), point);
			Game.Run(1f);
		}
		Assert.True(GUIManager.IsWindowOpened<NeedPeopleMessages>());
		Assert.Equal(500, Count("coins"));
	}

	[Fact]
	public void PromotionButtonsOpenTheirWindowsAndTheWheelSpinsOncePerOpening()
	{
		StartPlaying();
		Click("GUI/UIMainInterface/UIGiftInterfaceButton");
		Assert.True(GUIManager.IsWindowOpened<UIGiftInterface>());
		Click("GUI/UIMainInterface/UISuperOfferInterfaceButton");
		Click("GUI/UISuperOfferInterface/buyNowButton");
		Assert.True(GUIManager.IsWindowOpened<UIBank>());
		// The super offer's buy button only opens the bank; gems stay at 10.
		Assert.Equal(10, Count("gems"));

		Click("GUI/UIMainInterface/UIRouletteButton");
		// The roll button turns on the wheel's HingeJoint2D motor, which is off again 1.5 seconds
		// later. rollButton2 does not start it again in the same opening.
		var wheel = EngineHost.Find("GUI/UIRoulette/roll").GetComponent<HingeJoint2D>();
		Assert.True(EventSystemStandIn.Click(EngineHost.Find("GUI/UIRoulette/rollButton")));
		Game.Run(0.5f);
		Assert.True(wheel.useMotor);
		Game.Run(1f);
		Assert.False(wheel.useMotor);
		Assert.True(EventSystemStandIn.Click(EngineHost.Find("GUI/UIRoulette/rollButton2")));
		Game.Run(0.1f);
		Assert.False(wheel.useMotor);
	}

	[Fact]
	public void DebugHotkeyFocusesTheCamera()
	{
		StartPlaying();
		// The camera first goes to a far point, so Z's focus shows as a change of position.
		GameCamera.instance.Show(new Vector3(40f, 0f, 40f));
		Vector3 far = GameCamera.instance.transform.position;
		Key(KeyCode.Z);
		Assert.NotEqual(far, GameCamera.instance.transform.position);
	}
}
