/*
 * Drives story quests, citizens' requests and achievements through the same taps, clicks and drags
 * a player uses, and checks the results in GUI text and in the player's items. Game.Run advances
 * game time so that production, window animations and destroyed objects can finish; Reload then
 * checks that progress comes back from the save. Helpers turn item names into ids and stock
 * counts, read the active quest's objective through the quest window, and collect every handler on
 * the game's static delegate fields, so tests can check who still listens to events.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.GUI.Window;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tutorial;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Xunit;

using static Game;

// Story quests, citizens' requests and achievements, driven as the player does.
public class QuestTests
{
	/// <summary>
	/// Scene and GUI paths resolved with EngineHost.Find; segments ending in "(Clone)" are objects
	/// Unity instantiated from prefabs at run time.
	/// </summary>
	private const string Farm = "Players/Player/Entities/WheatFarm";
	private const string Citizen = "Players/Player/Entities/Citizen";
	private const string Objective = "GUI/QuestsInterface/questItem/prefab(Clone)/countText";
	private const string Task = "GUI/UIMobsInterface/taskItems/prefab(Clone)";
	private const string AchievementBubble = "Players/Player/Entities/TownHall/BubbleNode/Bubbles /iconPrefab(Clone)";
	private const string Achievement = "GUI/UIAchievementInterface/achievementList/prefab(Clone)";

	/// <summary>
	/// Looks up an item's id by its name in the item database; Count reads the player's stock of
	/// that item through it.
	/// </summary>
	private static int Id(string item)
	{
		return ItemDatabase.instance.entries.Find(e => e.name == item).id;
	}

	private static int Count(string item)
	{
		return Player.Current.Items.ItemCount(Id(item));
	}

	private static void Drag(string path, Vector3 point)
	{
		// Half a second of game time after the drag lets the drop be handled before the next step.
		Program.Drag(EngineHost.Find(path), point);
		Game.Run(0.5f);
	}

	// Two wheat from the farm: start its job, wait and collect.
	private static void Harvest()
	{
		Tap(Farm);
		// Drags the farm's recipe onto the point (0, 0, 6) to start the job; the 16 seconds that
		// follow must cover the job, so the second tap collects the wheat.
		Drag("GUI/UIProductionInterface/RecieptItems/prefab(Clone)", new Vector3(0f, 0f, 6f));
		Game.Run(16f);
		Tap(Farm);
	}

	private static string ObjectiveOfActiveQuest()
	{
		// Opens the active quest from the quest bar, reads its objective text, then closes the
		// window so the next step starts with it closed.
		Click("GUI/questGuiList/prefab(Clone)/button");
		string progress = Text(Objective);
		Click("GUI/QuestsInterface/closeButton");
		return progress;
	}

	[Fact]
	public void StoryQuestComesFromTheGiverCountsHarvestsThroughAReloadAndPaysWhenTaken()
	{
		StartPlaying();
		Click("GUI/UIQuestNotification/panel");
		// With two wheat per Harvest, the objective goes 0/4, 2/4, then after the reload keeps 2/4
		// and ends at 4/4.
		Assert.Equal("0/4", ObjectiveOfActiveQuest());
		// The objective's hint names its item and shows where it is made.
		Click("GUI/questGuiList/prefab(Clone)/button");
		Click("GUI/QuestsInterface/questItem/prefab(Clone)/hintButton");
		Assert.Equal("Wheat", Text("GUI/UIItemHInt/titleText"));
		Click("GUI/UIItemHInt/ShowButton");
		Assert.False(GUIManager.IsWindowOpened<UIItemHInt>());
		Harvest();
		Assert.Equal("2/4", ObjectiveOfActiveQuest());

		Reload();
		Assert.Equal("2/4", ObjectiveOfActiveQuest());
		Harvest();
		// Reaching 4/4 opens the quest window on its own; taking the reward pays 50 coins.
		Assert.True(GUIManager.IsWindowOpened<QuestsInterface>());
		Assert.Equal("4/4", Text(Objective));
		int coins = Count("coins");
		Click("GUI/QuestsInterface/takeRewardButton");
		Assert.Equal(coins + 50, Count("coins"));

		// Six seconds later the giver hands out the next story quest, quest_FirstHouse, and it
		// must be the only one active.
		Game.Run(6f);
		Assert.Equal("quest_FirstHouse", Player.Current.Quests.AllQuests.SelectMany(l => l.Orders).Single().OwnerQuest.Title);
		Assert.Equal("1/2", ObjectiveOfActiveQuest());
		// The bar's button, shown again for the next quest, listens to the progress once.
		Assert.All(StaticHandlers().Where(h => h.Target is UiActiveQuestButton).GroupBy(h => h.Target), g => Assert.Single(g));

		// The giver's notification, once destroyed, listens no more.
		var notification = EngineHost.Find("GUI/UIQuestNotification");
		Object.Destroy(notification);
		// Unity destroys objects at the end of the frame, so time is run before the handlers are
		// checked.
		Game.Run(0.1f);
		Assert.DoesNotContain(StaticHandlers(), h => h.Target is Component c && (object)c.gameObject == notification);
	}

	// A conditional quest (none in the data is) shows in the quest bar; its window gives way to the bar once set up.
	[Fact]
	public void ConditionalQuestsWindowIsSetUpBeforeItGivesWayToTheQuestBar()
	{
		StartPlaying();
		((QuestData)QuestDatabase.Instance.entries.Find(e => e.name == "FirstHarvest")).Type = 2;
		// FirstHarvest's data entry is changed above, before the notification is clicked, so the
		// quest it gives is set up as the conditional kind.
		Click("GUI/UIQuestNotification/panel");
		Click("GUI/questGuiList/prefab(Clone)/button");
		// The window is inactive, yet its objective count and its button label have already been
		// filled in.
		Assert.False(EngineHost.Find("GUI/QuestsInterface").activeSelf);
		Assert.Equal("0/4", Text(Objective));
		Assert.Equal(Language.Get("watch_to_end", new string[0]).ToUpper(), Text("GUI/QuestsInterface/takeRewardButton"));
	}

	// Every handler on the game's static events.
	private static System.Collections.Generic.IEnumerable<System.Delegate> StaticHandlers()
	{
		// Searches every type in the assembly that holds GameStart, skipping open generic types,
		// whose static fields cannot be read. It keeps static fields of delegate types, including
		// the fields behind static events, skips nulls, and splits multicast delegates into their
		// single handlers.
		return typeof(GameStart).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
			.SelectMany(t => t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
			.Where(f => typeof(System.Delegate).IsAssignableFrom(f.FieldType)).Select(f => (System.Delegate)f.GetValue(null))
			.Where(d => d != null).SelectMany(d => d.GetInvocationList());
	}

	[Fact]
	public void CitizenRefusesAHandOverWithoutTheItemsAndPaysWhenHandedThem()
	{
		StartPlaying();
		var citizen = Player.Current.Entities.GetEntities<EntityCitizen>().Single();
		// The needed items are copied first, because a successful hand-over clears citizen.Quest.
		var needs = citizen.Quest.tasks.ConvertAll(t => (Item)t);
		int reward = citizen.Quest.rewards.Where(r => r.itemID == Id("coins")).Sum(r => r.itemCount);
		Tap(Citizen);
		// Dragging the task with no items opens the need-resources window and leaves the request
		// in place.
		Drag(Task, citizen.ViewObjectPosition);
		Assert.True(GUIManager.IsWindowOpened<UINeedResourcesInterface>());
		Assert.NotNull(citizen.Quest);
		Click("GUI/UINeedResourcesInterface/closeButton");

		Player.Current.Items.AddItems(needs);
		int coins = Count("coins");
		var quest = citizen.Quest;
		QuestInfo sold = null, rejected = null;
		// Records the quest that OnSold passes, so it can be compared with the one the citizen
		// held.
		citizen.OnSold += (c, q) => sold = q;
		Tap(Citizen);
		Drag(Task, citizen.ViewObjectPosition);
		Assert.False(GUIManager.IsWindowOpened<UIMobsInterface>());
		Assert.Null(citizen.Quest);
		Assert.Same(quest, sold);
		Assert.Equal(coins + reward, Count("coins"));
		Assert.All(needs, n => Assert.Equal(0, Player.Current.Items.ItemCount(n.id)));

		// A request the citizen gives up is handed to the rejection's handlers too.
		citizen.GiveQuest();
		quest = citizen.Quest;
		citizen.OnRejected += (c, q) => rejected = q;
		// TryRejectQuest must return true and pass the given-up quest to OnRejected.
		Assert.True(citizen.TryRejectQuest());
		Assert.Same(quest, rejected);
	}

	[Fact]
	public void RefusedPremadeRequestIsNotOfferedAgainAfterAReload()
	{
		StartPlaying();
		// A premade request with ID 7 is built here. After Reload, checkAvaliable must report it
		// as not available, so the refusal comes back from what is loaded.
		var premade = new PremadeQuest { ID = 7, state = QuestState.Active };
		Player.Current.Save();
		Assert.True(Player.Current.CitizenQuests.tryReject(premade));
		Reload();
		Assert.False(Player.Current.CitizenQuests.checkAvaliable(premade));
	}

	[Fact]
	public void CitizenWindowOpenedAgainAtOnceListsTheRequestOnce()
	{
		StartPlaying();
		var citizen = Player.Current.Entities.GetEntities<EntityCitizen>().Single();
		Tap(Citizen);
		// Clicking the window background closes the citizen window; after 0.05 s it is opened
		// again, and the task list must hold one item per task, with none left over from the first
		// opening.
		Assert.True(EventSystemStandIn.Click(EngineHost.Find("GUI/WindowBackground")));
		Game.Run(0.05f);
		Tap(Citizen);
		Assert.Equal(citizen.Quest.tasks.Count, EngineHost.Find("GUI/UIMobsInterface/taskItems").GetComponentsInChildren<DragItemPrefab>().Length);
	}

	[Fact]
	public void AchievementCountsHarvestsThroughAReloadAndPaysFromItsWindow()
	{
		StartPlaying();
		Harvest();
		Reload();
		int coins = Count("coins");
		Tap(AchievementBubble);
		// One harvest gives the achievement 2/2 across a reload; collecting it pays 50 coins,
		// moves it on to 0/10 and removes the town hall bubble.
		Assert.Equal("2/2", Text(Achievement + "/countText"));
		Click(Achievement);
		Assert.Equal(coins + 50, Count("coins"));
		Assert.Equal("0/10", Text(Achievement + "/countText"));
		Assert.Null(EngineHost.Find(AchievementBubble));
	}

	private static QuestActions.Objective ObjectiveOfTheQuest()
	{
		// Single throws unless exactly one quest order is active and it has exactly one objective,
		// so each caller also checks that shape.
		return Player.Current.Quests.AllQuests.SelectMany(l => l.Orders).Single().Active.GetObjectives().Single();
	}

	[Fact]
	public void SkippedObjectiveStaysDoneThroughAReload()
	{
		StartPlaying();
		Click("GUI/UIQuestNotification/panel");
		// Skip marks the objective complete, and the reload must keep it complete.
		ObjectiveOfTheQuest().Skip();
		Assert.True(ObjectiveOfTheQuest().IsComplete);

		Reload();
		Assert.True(ObjectiveOfTheQuest().IsComplete);
	}

	// An objective meant for a later level waits for it; its line in the quest window has a target meanwhile.
	[Fact]
	public void MoneyObjectiveOfALaterLevelWaitsForIt()
	{
		StartPlaying();
		var holder = new GameObject("Money");
		// The object stays inactive while the component is added, so Unity holds back its Awake
		// until the private Objectives list has been filled through reflection.
		holder.SetActive(false);
		var money = holder.AddComponent<QuestLogicCollectMoney>();
		money.ItemType = (ItemData)ItemDatabase.instance.entries.Find(e => e.name == "coins");
		var objectives = typeof(QuestLogic<ObjectiveMoney>).GetField("Objectives", BindingFlags.Instance | BindingFlags.NonPublic);
		((List<ObjectiveMoney>)objectives.GetValue(money)).Add(new ObjectiveMoney { Level = 10 });
		holder.SetActive(true);

		money.InitObjectives();
		// The level-10 objective is expected to report a maximum progress of 500, not an empty
		// target.
		Assert.Equal(500, money.GetObjectivesInfo().MaxProgress);
	}

	// Citizens' task lists: an empty one draws nothing, a draw below the first item's bound ends, and an item in
	// two groups weighs by each group.
	[Fact]
	public void TaskListsDrawOnlyWhatTheyHoldAndWeighEachGroup()
	{
		StartPlaying();
		// A list with nothing in it draws null.
		Assert.Null(new TaskData.WeightedList().FindRandom());

		// The only item's bounds (1 to 2) lie above MaxWeight 1. The draw runs on a task with a
		// five-second wait, so a search that never ends fails the test instead of hanging it, and
		// the expected result is null.
		var drifted = new TaskData.WeightedList.ParsedList { MaxWeight = 1f };
		drifted.List.Add(new TaskData.WeightedItem { WeightLeft = 1f, WeightRight = 2f });
		var draw = System.Threading.Tasks.Task.Run(() => new TaskData.WeightedList().FindRandom(drifted));
		Assert.True(draw.Wait(5000));
		Assert.Null(draw.Result);

		var wheat = (ItemData)ItemDatabase.instance.entries.Find(e => e.name == "wheat");
		// Wheat is put in two groups, weighted 1 and 3; the expected total for this expression is
		// 1 + 3 = 4, counting each group.
		var list = new TaskData.WeightedList();
		foreach (float weight in new[] { 1f, 3f })
			list.SourceList.Add(new TaskData.WeightedItems { Weight = weight, Items = { new TaskData.TagItem { Item = wheat } } });
		Assert.Equal(4f, list.GetTotalWeight(new Expression("W")));
	}
}
