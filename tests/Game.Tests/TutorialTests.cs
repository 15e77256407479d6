/*
 * Tests the tutorial engine inside the running game. The built-in welcome tutorial is played to
 * its end, and small tutorials are built in code from stage components to check branches, waits,
 * jumps, stopping, targeting, dialogs, job starts and buying. Start resets tutorial state between
 * games. Begin stops the welcome tutorial and builds a new tutorial on a fresh object, and Add and
 * Wait attach stages to whichever stage list they are given. Each test moves game time with
 * Game.Run, then checks the current stage, the dialog text, item counts or whether a save went
 * through.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Xunit;

using static Game;

public class TutorialTests
{
	/// <summary>
	/// Scene paths used by several tests: the farm entity, the first recipe in the production
	/// window, and the house in the shop.
	/// </summary>
	private const string Farm = "Players/Player/Entities/WheatFarm";
	private const string Recipe = "GUI/UIProductionInterface/RecieptItems/prefab(Clone)";
	private const string ShopHouse = "GUI/ShopWindow/scroller/items/Shop: House";

	// Each game here stands for a new run of the app: the tutorials left running end, and Tutorials.Current, which
	// the app keeps for its whole run, is looked up again.
	private static void Start(bool fresh = true)
	{
		// Copied to an array first, so the loop is not walking Active while stopping tutorials
		// changes it.
		foreach (var tutorial in TutorialBase.Active.OfType<Tutorial>().ToArray())
			tutorial.Stop();
		typeof(Tutorials).GetField("current", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		Game.Start(fresh);
	}

	private static Tutorial Welcome
	{
		get { return EngineHost.Find("Tutorials/Welcome").GetComponent<Tutorial>(); }
	}

	/// <summary>
	/// Returns null while the tutorial window is closed, so tests can check that no dialog is
	/// showing.
	/// </summary>
	private static string Dialog()
	{
		return UITutorialInterface.IsOpen() ? EngineHost.Find("GUI/UITutorialInterface/text").GetComponent<Text>().text : null;
	}

	private static void Next()
	{
		// Fails the test if the tap did not land on the button, then gives the stage half a second
		// to react.
		Assert.True(EventSystemStandIn.Click(EngineHost.Find("GUI/UITutorialInterface/nextButton")));
		Game.Run(0.5f);
	}

	/// <summary>
	/// Hooks OnSaved for one Save call only, so the result is true only when that save finished.
	/// </summary>
	private static bool Saves()
	{
		var saved = false;
		Action<Player> onSaved = player => saved = true;
		Player.OnSaved += onSaved;
		Player.Current.Save();
		Player.OnSaved -= onSaved;
		return saved;
	}

	[Fact]
	public void WelcomeTutorialWalksToItsEndOnceAndBlocksSavingWhileItGives()
	{
		Start();
		Assert.True(Welcome.IsPlaying());
		Assert.Equal("Welcome, mayor! This little town is yours now.", Dialog());
		// Saving works during the first dialog but is blocked at the harvest stage below.
		Assert.True(Saves());
		// Tapping the farm during the first dialog does not move the tutorial on.
		Tap(Farm);
		Assert.Equal("Welcome, mayor! This little town is yours now.", Dialog());

		Next();
		Assert.Equal("Its people need food. Let us start with the farm.", Dialog());
		Next();
		Assert.Equal("The wheat is ripe. Tap the farm to harvest it!", Dialog());
		Assert.False(Saves());
		int wheat = Count("wheat");
		Tap(Farm);
		Assert.True(Count("wheat") > wheat);

		Assert.Equal("Citizens ask for goods. Bring them what they want and they pay you well.", Dialog());
		Next();
		Assert.Equal("Here is a gift for a good start.", Dialog());
		int gems = Count("gems");
		Next();
		// The gift is 5 gems, and the tutorial also raises the player to level 2.
		Assert.Equal(gems + 5, Count("gems"));
		Assert.Equal(2, Player.Current.level);
		// The tutorial goes on when the exp bar has run to the new level.
		Assert.Null(Dialog());
		Game.Run(3f);
		Assert.Equal("Build, produce and grow your town. Good luck!", Dialog());
		Next();
		Assert.False(Welcome.IsPlaying());
		Assert.True(Saves());

		EngineHost.Quit();
		// Reopening the saved game does not replay the finished welcome tutorial.
		Start(false);
		Assert.False(Welcome.IsPlaying());
		Assert.Null(Dialog());
	}

	// A tutorial of the given stages, each on the tutorial's object in the list of its branch.
	private static Tutorial Begin(Action<Tutorial> stages)
	{
		Start();
		// Stopped so the welcome tutorial's dialogs and taps do not get in the way of the test
		// tutorial.
		Welcome.Stop();
		var tutorial = new GameObject("Test").AddComponent<Tutorial>();
		tutorial.SavegameKey = "test";
		stages(tutorial);
		// Called after every stage has been added and before Begin.
		tutorial.RefreshLinks();
		tutorial.Begin();
		return tutorial;
	}

	/// <summary>
	/// The stage is a component on the owner's object; the list it is added to decides which branch
	/// runs it.
	/// </summary>
	private static T Add<T>(Component owner, IList stages) where T : TutorialStage
	{
		var stage = owner.gameObject.AddComponent<T>();
		stages.Add(stage);
		return stage;
	}

	private static TutorialActionWait Wait(Component owner, IList stages, float seconds)
	{
		var wait = Add<TutorialActionWait>(owner, stages);
		wait.Seconds = seconds;
		return wait;
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ParallelBranchWaitsForEveryLineUnlessAnyIsFine(bool anyIsFine)
	{
		var tutorial = Begin(t =>
		{
			// Two branches run side by side, with 1 s and 3 s waits. At 2 s, "any" has reached the
			// pause, while "every" is still waiting on the 3 s branch. At 4 s both have reached
			// it.
			var parallel = Add<TutorialParallel>(t, t.Stages);
			parallel.AnyIsFine = anyIsFine;
			Wait(t, Add<TutorialPrefab>(t, parallel.Stages).Stages, 1f);
			Wait(t, Add<TutorialPrefab>(t, parallel.Stages).Stages, 3f);
			Add<TutorialActionPause>(t, t.Stages);
		});

		Game.Run(2f);
		Assert.Equal(anyIsFine, tutorial.currentStage is TutorialActionPause);
		Game.Run(2f);
		Assert.IsType<TutorialActionPause>(tutorial.currentStage);
		tutorial.Stop();
	}

	[Fact]
	public void LinearBranchRunsItsStagesInTurnThenHandsBack()
	{
		TutorialPrefab line = null;
		var tutorial = Begin(t =>
		{
			line = Add<TutorialPrefab>(t, t.Stages);
			Wait(t, line.Stages, 1f);
			Wait(t, line.Stages, 1f);
			Add<TutorialActionPause>(t, t.Stages);
		});

		// The branch becomes the tutorial's current stage and runs its own stages in turn: at 1.5
		// s it is on the second wait, and at 2.5 s control is back at the pause.
		Assert.Same(line, tutorial.currentStage);
		Assert.Same(line.Stages[0], line.currentStage);
		Game.Run(1.5f);
		Assert.Same(line.Stages[1], line.currentStage);
		Game.Run(1f);
		Assert.IsType<TutorialActionPause>(tutorial.currentStage);
		tutorial.Stop();
	}

	[Fact]
	public void GoToBackInABranchRunsItsStagesAgain()
	{
		int coins = 0;
		var tutorial = Begin(t =>
		{
			var line = Add<TutorialPrefab>(t, t.Stages);
			var gift = Add<TutorialActionGiveItem>(t, line.Stages);
			gift.Items = new[] { new Item(ItemDatabase.instance.basicCurrencyId, 7) };
			Wait(t, line.Stages, 1f);
			// The jump target is the gift, so the branch loops through gift, wait and jump.
			Add<TutorialActionGoTo>(t, line.Stages).Target = gift;
			// Read inside the builder, before Begin, so the first gift is counted.
			coins = Count("coins");
		});

		Game.Run(2.5f);
		// Gifts fall at 0 s, 1 s and 2 s within 2.5 s: 3 × 7 = 21 coins.
		Assert.Equal(coins + 3 * 7, Count("coins"));
		tutorial.Stop();
	}

	[Fact]
	public void BeginLeavesAPlayingTutorialGoingWhileBreakAndDestroyEndIt()
	{
		var tutorial = Begin(t => Add<TutorialActionPause>(t, t.Stages));
		// Calling Begin again on a tutorial that is playing leaves it playing.
		tutorial.Begin();
		Assert.Contains(tutorial, TutorialBase.Active);

		// A broken tutorial ends without counting as played.
		tutorial.Break();
		Assert.False(tutorial.IsPlaying());
		Assert.DoesNotContain(tutorial, TutorialBase.Active);
		// Break does not count as a play.
		Assert.Equal(0, Tutorials.PlayCount(tutorial));

		tutorial.Begin();
		tutorial.Destroy();
		Assert.False(tutorial.IsPlaying());
		Assert.DoesNotContain(tutorial, TutorialBase.Active);
	}

	[Fact]
	public void ClickEntityWaitsForATapOnItsTarget()
	{
		var tutorial = Begin(t =>
		{
			var target = Add<TutorialActionSetTarget>(t, t.Stages);
			target.Type = TutorialActionSetTarget.SortType.ByEntity;
			// The target is given as the farm's entity id.
			target.Data = new ushort[] { (ushort)EntityDatabase.instance["WheatFarm"].id };
			Add<TutorialStageClickEntity>(t, t.Stages);
			Add<TutorialActionPause>(t, t.Stages);
		});

		// A tap on the house leaves the click step waiting; only the farm moves it on.
		Tap("Players/Player/Entities/House");
		Assert.IsType<TutorialStageClickEntity>(tutorial.currentStage);
		Tap(Farm);
		Assert.IsType<TutorialActionPause>(tutorial.currentStage);
		tutorial.Stop();
	}

	private static void TargetFarm(Tutorial t)
	{
		var target = Add<TutorialActionSetTarget>(t, t.Stages);
		target.Type = TutorialActionSetTarget.SortType.ByEntity;
		target.Data = new ushort[] { (ushort)EntityDatabase.instance["WheatFarm"].id };
	}

	// The farm has no unit to walk and the UI target list keeps the one empty slot of its select step.
	[Fact]
	public void TargetStepsGoOnWithoutAUnitOrWithAnEmptyUiSlot()
	{
		var tutorial = Begin(t =>
		{
			TargetFarm(t);
			Add<TutorialActionSetUITarget>(t, t.Stages);
			Add<TutorialActionMove>(t, t.Stages);
			// An empty path component, so the move has nothing to follow.
			Add<TutorialActionMovePath>(t, t.Stages).Path = t.gameObject.AddComponent<BezierPath>();
			Add<TutorialActionShowBubble>(t, t.Stages).FirstTargetOnly = false;
			Add<TutorialActionUnitNavigation>(t, t.Stages);
			Add<TutorialActionClearTarget>(t, t.Stages).ClearUIs = false;
			Add<TutorialActionCameraMove>(t, t.Stages);
			Add<TutorialActionPause>(t, t.Stages);
		});

		Game.Run(0.5f);
		Assert.IsType<TutorialActionPause>(tutorial.currentStage);
		tutorial.Stop();
	}

	[Fact]
	public void DialogLeftOpenClosesOnALaterWeakHide()
	{
		var tutorial = Begin(t =>
		{
			var dialog = Add<TutorialStageDialog>(t, t.Stages);
			dialog.Text = new StringLocale("Look at the farm.");
			// With no next button the dialog stays open until the weak close step further on.
			dialog.HideNextButton = true;
			Wait(t, t.Stages, 1f);
			Add<TutorialStageDialogClose>(t, t.Stages).Weak = true;
			Add<TutorialActionPause>(t, t.Stages);
		});

		Assert.Equal("Look at the farm.", Dialog());
		Game.Run(1.5f);
		Assert.IsType<TutorialActionPause>(tutorial.currentStage);
		Assert.Null(Dialog());
		tutorial.Stop();
	}

	// A recipe let go beside the farm leaves its window open and asks for the recipe again; on the farm it starts.
	[Fact]
	public void JobStartStepAsksForTheRecipeAgainWhenItMissesTheFarm()
	{
		var tutorial = Begin(t =>
		{
			TargetFarm(t);
			var job = Add<TutorialPrefabJobStart>(t, t.Stages);
			job.Item = (ItemData)ItemDatabase.instance.entries.Find(e => e.name == "wheat");
			job.DoNotCloseWindow = true;
			job.TextTap = new StringLocale("Tap the farm.");
			job.TextAction = new StringLocale("Drag the wheat onto the farm.");
			job.TextFail = new StringLocale("Onto the farm, please.");
			Add<TutorialActionPause>(t, t.Stages);
		});

		Tap(Farm);
		Assert.Equal("Drag the wheat onto the farm.", Dialog());
		// Dropped beside the farm at (-6, 0, -6): the window stays open and the fail text shows.
		// The drop at (0, 0, 6) lands on the farm.
		Program.Drag(EngineHost.Find(Recipe), new Vector3(-6f, 0f, -6f));
		Game.Run(0.5f);
		Assert.True(GUIManager.IsWindowOpened<UIProductionInterface>());
		Assert.Equal("Onto the farm, please.", Dialog());
		Program.Drag(EngineHost.Find(Recipe), new Vector3(0f, 0f, 6f));
		Game.Run(0.5f);
		Assert.IsType<TutorialActionPause>(tutorial.currentStage);
		tutorial.Stop();
	}

	// A purchase declined for want of coins goes back to the shop step; the next one is guided while it is placed.
	[Fact]
	public void BuyStepGuidesEveryPlacingAfterACancelledOne()
	{
		var tutorial = Begin(t =>
		{
			var buy = Add<TutorialPrefabBuyItem>(t, t.Stages);
			buy.Entity = EntityDatabase.instance["House"];
			buy.TextClickShop = new StringLocale("Open the shop.");
			buy.TextConfirmBought = new StringLocale("Put the house down.");
			Add<TutorialActionPause>(t, t.Stages);
		});
		int coins = Count("coins");
		// Leaves 50 coins, too few for the house, so the purchase is declined and the
		// need-resources window opens.
		Player.Current.Items.RemoveItem(Player.Current.Items.Coins.id, coins - 50);

		Assert.Equal("Open the shop.", Dialog());
		Click("GUI/UIMainInterface/shopButton");
		Program.Drag(EngineHost.Find(ShopHouse), new Vector3(2f, 0f, -6f));
		Game.Run(0.5f);
		Click("GUI/UINeedResourcesInterface/closeButton");
		Assert.Equal("Open the shop.", Dialog());

		// Adds back more than was removed: starting from 300 coins, 250 were removed, and adding
		// 300 leaves 350.
		Player.Current.Items.AddItem(Player.Current.Items.Coins.id, coins);
		Click("GUI/UIMainInterface/shopButton");
		Program.Drag(EngineHost.Find(ShopHouse), new Vector3(0f, 0f, 0f));
		Game.Run(0.5f);
		// A purchase that goes through shows the placing text.
		Assert.Equal("Put the house down.", Dialog());
		Click("GUI/UIMainInterface/shopButton");
		// The next drag from the shop ends the step.
		Program.Drag(EngineHost.Find(ShopHouse), new Vector3(2f, 0f, -6f));
		Game.Run(0.5f);
		Assert.IsType<TutorialActionPause>(tutorial.currentStage);
		tutorial.Stop();
	}
}
