/*
 * Keeps one player's quest state: story quests from the quest database, delivery car orders, the
 * train and the festival. A story quest runs as an instantiated holder whose QuestActionsOrder is
 * tracked in per-category lists, and its QuestData moves between the pending, playing and complete
 * lists. Delivery, train and festival orders are generated by FillQuest from the generator
 * settings of their quest type. Loading goes BeforeDeserialize, then Deserialize, which only
 * stores the playing quests, then Player.OnAfterLoaded, where RestoreQuests plays them and hands
 * out new quests. Static events report changes to any listener, and the instance events belong to
 * this manager alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Serialization.Editor;
using Mimenia.SDK.Tools;
using Prime31;
using UnityEngine;

/// <summary>
/// Quests of the player: the story quests of the quest database, and the delivery car, train and festival orders.
/// </summary>
public class CBQuestManager : PlayerStored
{
	public const string NameShort = "qu";
	public const string NameFull = "Quests";

	/// <summary>
	/// Story quests of one category that are playing now.
	/// </summary>
	public class QuestList
	{
		public QuestCategory Category;
		/// <summary>
		/// An order is added here by Play and removed by OnOrderStop, so the list holds only orders
		/// that have not stopped.
		/// </summary>
		public readonly List<QuestActionsOrder> Orders = new List<QuestActionsOrder>();

		public IEnumerable<QuestActionsOrder> GetCurrents()
		{
			return Orders;
		}
	}

	/// <summary>
	/// These events are static, so a listener hears them from every manager; the events below are
	/// per instance.
	/// </summary>
	public static event Action<QuestActionsOrder> OnQuestBegin;
	public static event Action<QuestActionsOrder> OnQuestComplete;
	public static event Action<QuestActionsOrder, QuestActions> OnQuestStage;
	public static event Action<QuestActions, QuestLogic> OnQuestUpdateProgress;
	public static event Action<QuestData> OnQuestPending;
	public static event Action<QuestData, List<Item>> OnQuestClaimed;
	public static event Action OnFestivalStart;
	public static event Action OnFestivalRepaired;
	public static event Action OnDeliveryRepaired;
	public static event Action OnTrainRepaired;
	public static event Action OnCarQuestDone;

	/// <summary>
	/// Production bonus of the current player while a festival runs, 1 otherwise.
	/// </summary>
	public static float currentFestivalMultiplier { get; private set; } = 1f;

	public event Action<CarQuestInfo> OnQuestEnabled;
	public event Action OnTrainSend;
	public event Action OnTrainReward;
	public event Action OnTrainTask;

	[Header("Delivery")]
	[SerializeField] private int carUnlockedLevel = 3;
	[Tooltip("Level from which each order slot of the delivery station is open.")]
	[SerializeField] private List<int> carQuestLevels = new List<int> { 1, 1, 1, 5, 10, 15 };
	/// <summary>
	/// Wait, in Clocks.time units, before a deleted order comes back; it is added to the deletion
	/// time kept in DeletedCarQuestsManager.
	/// </summary>
	[SerializeField] private long newCarQuestTime = 900;
	[SerializeField] private int deliveryQuestNamesCount = 10;
	[SerializeField] private int deliverySpeedUpPrice = 5;
	[SerializeField] private Item[] deliveryRepairItems = new Item[0];

	[Header("Train")]
	[SerializeField] private int trainLevel = 8;
	[SerializeField] private int carriageCount = 5;
	/// <summary>
	/// Added to the current time when the train leaves, giving the time it comes back.
	/// </summary>
	[SerializeField] private int trainTripTime = 3600;
	[SerializeField] private Item[] trainRepairItems = new Item[0];

	[Header("Festival")]
	public int festivalTime = 3600;
	public float festivalMultiplier = 1.5f;
	public int addedFestivalTime = 1800;
	[SerializeField] private int festivalSpeedUp = 10;
	[SerializeField] private Item[] festivalRepairItems = new Item[0];

	public List<QuestList> AllQuests = new List<QuestList>();

	/// <summary>
	/// Story quests are held by QuestData here; rewardsPending and holders are keyed by the running
	/// order instead.
	/// </summary>
	private readonly List<QuestData> playingQuests = new List<QuestData>();
	private readonly List<QuestData> completeQuests = new List<QuestData>();
	private readonly List<QuestData> pendingQuests = new List<QuestData>();
	private readonly List<QuestActionsOrder> rewardsPending = new List<QuestActionsOrder>();
	/// <summary>
	/// The instantiated prefab of each running order, destroyed when the order stops or all quests
	/// are stopped.
	/// </summary>
	private readonly Dictionary<QuestActionsOrder, GameObject> holders = new Dictionary<QuestActionsOrder, GameObject>();
	/// <summary>
	/// The "play" array of the last Deserialize, kept until RestoreQuests plays it; while it is
	/// set, Serialize writes it back unchanged.
	/// </summary>
	private JsonArray playingData;

	private OtherQuestInfo trainQuest;
	private OtherQuestInfo festivalQuest;
	private bool festivalActive;

	public List<CarQuestInfo> CarQuests { get; set; } = new List<CarQuestInfo>();
	public List<string> EnabledNames { get; set; } = new List<string>();
	/// <summary>
	/// Value is the time the order's wait started; UpdateDeletedQuest brings the order back once
	/// that time plus newCarQuestTime has passed.
	/// </summary>
	public Dictionary<CarQuestInfo, long> DeletedCarQuestsManager { get; } = new Dictionary<CarQuestInfo, long>();
	public CarQuestInfo ActiveCarQuest { get; set; }
	public bool DeliveryRepaired { get; private set; }

	public List<Item[]> TrainBonus { get; } = new List<Item[]>();
	public bool TrainIsRepaired { get; private set; }

	/// <summary>
	/// Positive while the train is at the station or coming back; otherwise minus the time it comes back.
	/// </summary>
	public long currentTrainTimer { get; private set; }

	public bool FestivalIsRepaired { get; private set; }

	#region Delivery

	public int MaxCarQuestCount
	{
		get { return carQuestLevels.Count; }
	}

	public long NewCarQuestTime
	{
		get { return newCarQuestTime; }
	}

	public bool CarUnlocked
	{
		get { return Player.level >= carUnlockedLevel; }
	}

	public int CarUnlockedLevel
	{
		get { return carUnlockedLevel; }
	}

	public int DeliveryQuestNamesCount
	{
		get { return deliveryQuestNamesCount; }
	}

	public int DeliverySpeedUpPrice
	{
		get { return deliverySpeedUpPrice; }
	}

	public IList<Item> DeliveryRepairItems
	{
		get { return deliveryRepairItems; }
	}

	/// <summary>
	/// Order slots open at the player's level.
	/// </summary>
	public int GetCarQuestsCount()
	{
		// With the default levels and a level 5 player, the entries 1, 1, 1 and 5 pass, giving 4.
		return carQuestLevels.FindAll(_level => _level <= Player.level).Count;
	}

	public void RefreshCarQuests()
	{
		// Only adds orders for newly opened slots and never removes any; with 3 orders at level 5
		// it adds one.
		for (int i = CarQuests.Count; i < GetCarQuestsCount(); i++)
			CarQuests.Add(GenerateCarQuestInfo(false));
	}

	/// <summary>
	/// A new delivery order with a free name; a special one replaces an order whose deletion wait ended.
	/// </summary>
	public CarQuestInfo GenerateCarQuestInfo(bool _special = false)
	{
		var quest = new CarQuestInfo();
		// Count -1 lets the type's settings choose the number of tasks, and the orders carry money
		// and experience rewards.
		FillQuest(quest, QuestType.Delivery, -1, true);
		quest.IsSpecialQuest = _special;
		// Random.Range with ints excludes its upper bound, hence the +1 to reach the last name
		// key.
		quest.Name = EnabledNames.Count > 0 ? EnabledNames.GetRandom() : Language.Get("quest_name" + UnityEngine.Random.Range(1, deliveryQuestNamesCount + 1));
		// The chosen name leaves the free list so it is not drawn again; a fallback name from
		// Language is not in the list, so nothing is removed.
		EnabledNames.Remove(quest.Name);
		return quest;
	}

	/// <summary>
	/// Counts down the wait of the deleted orders and brings each back when its wait is over.
	/// </summary>
	public IEnumerator UpdateDeletedQuest()
	{
		// The coroutine ends once no deleted orders remain.
		while (DeletedCarQuestsManager.Count > 0)
		{
			// Iterates a copy because EnableCarQuest removes entries, and removing from a
			// Dictionary while enumerating it throws.
			foreach (var deleted in new List<KeyValuePair<CarQuestInfo, long>>(DeletedCarQuestsManager))
			{
				// Example: deleted at 1000 with a 900 wait, at time 1500 this gives 400 left; at
				// 1900 or later the order comes back.
				long timeLeft = deleted.Value + newCarQuestTime - Clocks.time;
				if (UICarQuests.Instance != null && UICarQuests.Instance.deliveryTimer != null)
					UICarQuests.Instance.deliveryTimer.UpdateTimer(deleted.Key, timeLeft);
				if (timeLeft <= 0)
					EnableCarQuest(deleted.Key);
			}
			yield return new WaitForSeconds(1f);
		}
	}

	private void EnableCarQuest(CarQuestInfo _quest)
	{
		// The event fires before the check, so listeners receive the old order, which is then
		// replaced in the same slot by a special one.
		OnQuestEnabled.Execute(_quest);
		if (!DeletedCarQuestsManager.Remove(_quest))
			return;
		int index = CarQuests.IndexOf(_quest);
		if (index >= 0)
			CarQuests[index] = GenerateCarQuestInfo(true);
	}

	/// <summary>
	/// The car came back and its reward was taken.
	/// </summary>
	public void EndCarQuest()
	{
		ActiveCarQuest = null;
		OnCarQuestDone.Execute();
	}

	public bool TryRepairDelivery(bool _forced)
	{
		if (DeliveryRepaired)
			return true;
		// The retry passes forced true, so after the player pays through the payment offer the
		// repair goes through without taking the items a second time.
		if (!Pay(deliveryRepairItems, _forced, () => TryRepairDelivery(true), "Repair: Delivery"))
			return false;

		DeliveryRepaired = true;
		// Fills the slots open at the current level as soon as the station works.
		RefreshCarQuests();
		OnDeliveryRepaired.Execute();
		if (DeliveryStation.Instance != null)
			DeliveryStation.Instance.StartStation();
		return true;
	}

	#endregion

	#region Train

	public bool TrainUnlocked
	{
		get { return TrainIsRepaired; }
	}

	public int TrainLevel
	{
		get { return trainLevel; }
	}

	public int trainCarriageCount
	{
		get { return carriageCount; }
	}

	public IList<Item> TrainRepairItems
	{
		get { return trainRepairItems; }
	}

	public OtherQuestInfo TrainQuest
	{
		// Created on first use, with one task asked for per carriage; it can have fewer tasks if
		// no producible items are found.
		get { return trainQuest ?? (trainQuest = FillQuest(new OtherQuestInfo(), QuestType.Train, carriageCount, true)); }
	}

	/// <summary>
	/// The time the train comes back; its price is the price of speeding it up.
	/// </summary>
	public EntityJob AbsTrainTimer
	{
		// Abs makes the return time positive whatever sign the timer has at the moment.
		get { return new EntityJob(-1, 0, Math.Abs(currentTrainTimer)); }
	}

	public string GetTrainTime()
	{
		// Example: timer -4600 at time 4000 shows the 600 seconds until the train is back.
		return Clocks.SecToTime(Math.Abs(currentTrainTimer) - Clocks.time);
	}

	public bool TryRepairTrain(bool _forced)
	{
		if (TrainIsRepaired)
			return true;
		if (!Pay(trainRepairItems, _forced, () => TryRepairTrain(true), "Repair: Train"))
			return false;

		TrainIsRepaired = true;
		OnTrainRepaired.Execute();
		// A repaired train is called to the station at once.
		SummonTrain(false);
		return true;
	}

	/// <summary>
	/// Called after a wagon is loaded: when every wagon is, the train leaves with the rewards of the loads.
	/// </summary>
	public void CheckCarriegesTasks()
	{
		OnTrainTask.Execute();
		// Reading TrainQuest creates the quest if needed, so the trainQuest field used below is
		// set.
		if (!TrainQuest.CheckTasksDone())
			return;

		// Each task's non-null reward array becomes its own batch in TrainBonus, taken later one
		// batch at a time.
		foreach (var reward in trainQuest.rewards)
		{
			if (reward != null)
				TrainBonus.Add(reward);
		}
		// Cleared so the next TrainQuest read generates fresh wagon tasks.
		trainQuest = null;
		// Stored negative to mark the train away; Update summons it when the current time reaches
		// the absolute value.
		currentTrainTimer = -(Clocks.time + trainTripTime);
		OnTrainSend.Execute();
		OnTrainReward.Execute();
		if (Train.instance != null)
			Train.instance.SendTrain();
	}

	public void TakeTrainReward(Item[] _rewards)
	{
		if (_rewards == null)
			return;
		// Arrays compare by reference, so the caller must pass the very array held in TrainBonus
		// for it to be removed.
		TrainBonus.Remove(_rewards);
		Player.Items.AddItems(_rewards, null, ProcessMethod.NoCheck, DisplayType.Normal);
	}

	/// <summary>
	/// Whether every reward the train brought is taken.
	/// </summary>
	public bool CheckTrainReward()
	{
		return TrainBonus.Count == 0;
	}

	public void SpeedUpTrain()
	{
		// Only acts while the train is away.
		if (currentTrainTimer < 0)
			SummonTrain(true);
	}

	/// <summary>
	/// All rewards of the quest's tasks, each item once.
	/// </summary>
	public IEnumerable<Item> ProbableReward(OtherQuestInfo _quest)
	{
		var result = new List<Item>();
		foreach (var task in _quest.tasks)
			PlayerItems.AddItemsToListWithoutDuplicates(task.RewardItems, result);
		return result;
	}

	private void SummonTrain(bool _speedUp)
	{
		// A positive timer marks the train as present; it holds the time it arrived.
		currentTrainTimer = Clocks.time;
		if (Train.instance != null)
			Train.instance.SummonTrain(Train.instance.InitCarriages, _speedUp);
	}

	#endregion

	#region Festival

	public int FestivalSpeedUp
	{
		get { return festivalSpeedUp; }
	}

	public IList<Item> FestivalRepairItems
	{
		get { return festivalRepairItems; }
	}

	/// <summary>
	/// Items to pay for the next festival.
	/// </summary>
	public OtherQuestInfo FestivalQuest
	{
		// No rewards are made because these items are the price of the festival, not an order to
		// be rewarded.
		get { return festivalQuest ?? (festivalQuest = FillQuest(new OtherQuestInfo(), QuestType.Festival, -1, false)); }
	}

	public bool TryRepairFestival(bool _forced)
	{
		if (FestivalIsRepaired)
			return true;
		if (!Pay(festivalRepairItems, _forced, () => TryRepairFestival(true), "Repair: Festival"))
			return false;

		FestivalIsRepaired = true;
		OnFestivalRepaired.Execute();
		return true;
	}

	public void StartFestival()
	{
		festivalActive = true;
		// The next FestivalQuest read generates a new price for the festival after this one.
		festivalQuest = null;
		SetFestivalMultiplier();
		OnFestivalStart.Execute();
	}

	public void EndFestival()
	{
		festivalActive = false;
		SetFestivalMultiplier();
	}

	/// <summary>
	/// The festival entity is shown with no festival running.
	/// </summary>
	public void LoadFest()
	{
		EndFestival();
	}

	private void SetFestivalMultiplier()
	{
		// The multiplier is static and shared, so only the current player's manager may set it;
		// loading another player's data leaves it alone.
		if (Player.IsCurrent())
			currentFestivalMultiplier = festivalActive ? festivalMultiplier : 1f;
	}

	#endregion

	#region Story quests

	public bool IsPlaying(QuestData _quest)
	{
		return playingQuests.Contains(_quest);
	}

	public bool IsPlayingOrComplete(QuestData _quest)
	{
		return playingQuests.Contains(_quest) || completeQuests.Contains(_quest);
	}

	/// <summary>
	/// Whether the story has started at least the given number of quests (or all of them).
	/// </summary>
	public bool CheckTaskList(int _count = 2)
	{
		var total = QuestDatabase.Instance != null ? QuestDatabase.Instance.entries.Count : 0;
		// Example: 5 quests in the database, 1 playing and 1 complete gives 2 >= 2, true; with no
		// database the limit is 0 and the result is always true.
		return playingQuests.Count + completeQuests.Count >= Mathf.Min(_count, total);
	}

	/// <summary>
	/// The reward of the quest waits to be taken by the player.
	/// </summary>
	public void PutReward(QuestActionsOrder _order)
	{
		rewardsPending.AddOnce(_order);
	}

	public List<QuestActionsOrder> GetRewardsPending()
	{
		return rewardsPending;
	}

	/// <summary>
	/// Gives the waiting reward of the quest; false when it has none waiting.
	/// </summary>
	public bool GetReward(QuestActionsOrder _order, GameObject _source = null)
	{
		// Removing first makes a second claim of the same order return false instead of paying
		// again.
		if (!rewardsPending.Remove(_order))
			return false;

		// Uses the active actions' reward when there is one, else a new list built from the
		// quest's fixed reward.
		var items = _order.Active != null ? _order.Active.GetReward() : new List<Item>(_order.OwnerQuest.Reward);
		Player.Items.AddItems(items, _source, ProcessMethod.NoCheck, DisplayType.Normal);
		OnQuestClaimed.Execute(_order.OwnerQuest, items);
		return true;
	}

	/// <summary>
	/// Starts the first quest waiting for the player.
	/// </summary>
	public void QuestPendingBegin()
	{
		if (pendingQuests.Count == 0)
			return;

		// The first pending quest is the one announced to the player, so it is the one started.
		var quest = pendingQuests[0];
		pendingQuests.RemoveAt(0);
		Play(quest, false, null);
		// Announces the next quest in line, which was waiting behind the one just started.
		if (pendingQuests.Count > 0)
			OnQuestPending.Execute(pendingQuests[0]);
	}

	/// <summary>
	/// Hands out the quests the player can take now: at once, or through the quest giver when they use pending.
	/// </summary>
	private void CheckNewQuests()
	{
		if (QuestDatabase.Instance == null)
			return;

		foreach (QuestData quest in QuestDatabase.Instance.entries)
		{
			// Skips quests already known in any list, above the player's level, or with an
			// unfinished required quest; null entries in RequiredQuests count as finished.
			if (quest == null || IsPlayingOrComplete(quest) || pendingQuests.Contains(quest) || Player.level < quest.Level
				|| !Array.TrueForAll(quest.RequiredQuests, _required => _required == null || completeQuests.Contains(_required)))
				continue;

			if (!quest.UsePending)
			{
				Play(quest, false, null);
				continue;
			}
			pendingQuests.Add(quest);
			// Only the quest at the head of the line is announced; later ones are announced by
			// QuestPendingBegin as the line moves.
			if (pendingQuests.Count == 1)
				OnQuestPending.Execute(quest);
		}
	}

	/// <summary>
	/// Creates the quest's objects and runs it. A restored quest counts as playing before its objects wake,
	/// so its objectives pick up where they were; a new one begins after.
	/// </summary>
	private void Play(QuestData _quest, bool _restore, JsonObject _data)
	{
		// The Holder prefab is preferred; a quest with only an Order uses that order's own game
		// object as the prefab.
		var prefab = _quest.Holder != null ? _quest.Holder : _quest.Order != null ? _quest.Order.gameObject : null;
		if (_restore)
			playingQuests.Add(_quest);
		var holder = prefab != null ? Instantiate(prefab, transform, false) : null;
		var order = holder != null ? holder.GetComponentInChildren<QuestActionsOrder>() : null;
		// A quest without an order is counted complete so it is not handed out again and quests
		// that require it can still unlock.
		if (order == null)
		{
			Debug.LogError("Quest has no actions: " + _quest.name);
			if (holder != null)
				Destroy(holder);
			playingQuests.Remove(_quest);
			completeQuests.AddOnce(_quest);
			return;
		}

		order.OwnerQuest = _quest;
		// Every act is tied to this order, and acts without an owner take this quest as theirs.
		foreach (var act in order.Acts)
		{
			act.Orders = order;
			if (act.OwnerQuest == null)
				act.OwnerQuest = _quest;
		}
		holders[order] = holder;
		GetList(_quest.Category).Orders.Add(order);
		// The handlers capture this order, so each relays only its own stages and stop.
		order.OnStartEvent += _act => OnQuestStage.Execute(order, _act);
		order.OnStopEvent += () => OnOrderStop(order);

		// A restored quest reloads its saved progress without a begin event; a new one joins the
		// playing list and announces itself. Both then begin.
		if (_restore)
		{
			if (_data != null)
				order.Deserialize(_data);
		}
		else
		{
			playingQuests.Add(_quest);
			OnQuestBegin.Execute(order);
		}
		order.Begin();
	}

	private QuestList GetList(QuestCategory _category)
	{
		// Lists are made on demand, one per category, the first time a quest of that category
		// plays.
		var list = AllQuests.Find(_l => _l.Category == _category);
		if (list == null)
		{
			list = new QuestList { Category = _category };
			AllQuests.Add(list);
		}
		return list;
	}

	private void OnOrderStop(QuestActionsOrder _order)
	{
		var quest = _order.OwnerQuest;
		GetList(quest.Category).Orders.Remove(_order);
		playingQuests.Remove(quest);
		completeQuests.AddOnce(quest);
		// Any reward of the order that was not yet claimed leaves rewardsPending here.
		rewardsPending.Remove(_order);
		_order.IsComplete = true;
		GameObject holder;
		if (holders.TryGetValue(_order, out holder))
		{
			holders.Remove(_order);
			Destroy(holder);
		}

		OnQuestComplete.Execute(_order);
		// Runs last, so quests that required this one see it complete and can be handed out.
		CheckNewQuests();
	}

	private void RestoreQuests()
	{
		if (playingData != null)
		{
			foreach (JsonObject played in playingData)
			{
				// Saved quests whose id is unknown to the database are skipped, along with their
				// saved progress.
				var quest = QuestDatabase.Instance != null ? QuestDatabase.Instance[played.Get("id", -1)] : null;
				if (quest != null)
					Play(quest, true, played.Get<JsonObject>("d"));
			}
			// From now on Serialize builds the "play" array from the live orders.
			playingData = null;
		}

		CBQuest.available = true;
		// CheckNewQuests announces only when a quest is the first added to the line, so a line
		// restored from the save is announced below.
		CheckNewQuests();
		if (pendingQuests.Count > 0)
			OnQuestPending.Execute(pendingQuests[0]);
	}

	private void StopQuests()
	{
		// The complete and pending lists are not cleared here; Deserialize replaces them through
		// DeserializeIds.
		foreach (var holder in holders)
		{
			holder.Key.Destroy();
			Destroy(holder.Value);
		}
		holders.Clear();
		AllQuests.Clear();
		playingQuests.Clear();
		rewardsPending.Clear();
	}

	#endregion

	#region MonoBehaviour

	private void Awake()
	{
		// The Player events are static, so the handlers check that the player is this manager's
		// own; OnDestroy removes them.
		Player.OnAfterLoaded += OnAfterLoaded;
		Player.OnLevelUp += OnLevelUp;
		QuestLogic.OnGlobalProgressUpdate += OnLogicProgress;
	}

	private void OnDestroy()
	{
		Player.OnAfterLoaded -= OnAfterLoaded;
		Player.OnLevelUp -= OnLevelUp;
		QuestLogic.OnGlobalProgressUpdate -= OnLogicProgress;
	}

	private void Update()
	{
		if (Player == null || !Player.IsCurrent() || !Player.Loaded)
			return;

		// Example: the train left at 1000 with a 3600 trip, timer -4600; from time 4600 on it is
		// summoned and the timer turns positive.
		if (TrainIsRepaired && currentTrainTimer < 0 && -currentTrainTimer <= Clocks.time)
			SummonTrain(false);
	}

	private void OnAfterLoaded(Player _player, bool _first)
	{
		// Restoring runs only for this manager's player, and only when it is the current one.
		if (_player == Player && _player.IsCurrent())
			RestoreQuests();
	}

	private void OnLevelUp(Player _player)
	{
		// Waits for RestoreQuests so no new quest starts before the saved ones are replayed.
		if (_player == Player && _player.IsCurrent() && CBQuest.available)
			CheckNewQuests();
	}

	private void OnLogicProgress(QuestLogic _logic)
	{
		// Root is passed through as QuestActions, which is null when the root is some other type.
		if (Player != null && Player.IsCurrent())
			OnQuestUpdateProgress.Execute(_logic.Root as QuestActions, _logic);
	}

	#endregion

	#region Helpers

	/// <summary>
	/// Takes the items, or offers to pay for the missing ones and then calls the retry.
	/// </summary>
	private bool Pay(IList<Item> _items, bool _forced, Payment.EventHandler _retry, string _tag)
	{
		// A forced call returns true without removing anything, for the retry after payment.
		if (_forced || Player.Items.RemoveItems(_items))
			return true;

		Payment.Pay(_items, _retry, null, null, _tag);
		return false;
	}

	/// <summary>
	/// Gives the quest tasks for items the player can make, taken from the generators of the quest type.
	/// A negative count takes the number of tasks from the type's settings.
	/// </summary>
	private T FillQuest<T>(T _quest, QuestType _type, int _count, bool _rewards) where T : OtherQuestInfo
	{
		var settings = GeneratorDatabase.instance.GetSettings(_type);
		var itemIDs = new List<int>();
		foreach (GeneratorData generator in GeneratorDatabase.instance.GetByCategory(_type))
			itemIDs.AddRange(generator.taskItemIDs);
		// Ids that are unknown or whose item this player cannot produce are dropped, so tasks ask
		// only for makeable items.
		itemIDs.RemoveAll(_id => ItemDatabase.instance[_id] == null || !ItemDatabase.instance[_id].CanBeProduced(Player));

		if (_count < 0)
			_count = UnityEngine.Random.Range(settings.minElements, settings.maxElements + 1);

		var tasks = new List<OtherQuestTask>();
		var left = new List<int>();
		for (int i = 0; i < _count && itemIDs.Count > 0; i++)
		{
			// Draws without repeats until every id is used, then refills the pool: with 3 ids and
			// 5 tasks the first 3 are distinct and the last 2 come from a fresh pool.
			if (left.Count == 0)
				left.AddRange(itemIDs);
			int index = UnityEngine.Random.Range(0, left.Count);
			var item = ItemDatabase.instance[left[index]];
			left.RemoveAt(index);

			int count = UnityEngine.Random.Range(settings.minRequestCount, settings.maxRequestCount + 1);
			// Example: price 10, count 3, MoneyKoef 0.5 gives a coin reward of ceil(15) = 15;
			// experience is worked out the same way from ExpOnUse and ExpKoef.
			var rewards = _rewards
				? new[]
				{
					new Item(ItemDatabase.instance.basicCurrencyId, Mathf.CeilToInt(item.BasicPrice * count * settings.MoneyKoef)),
					new Item(ItemDatabase.instance.expId, Mathf.CeilToInt(item.ExpOnUse * count * settings.ExpKoef))
				}
				: new Item[0];
			tasks.Add(new OtherQuestTask(_quest, new Item(item.id, count), rewards));
		}

		_quest.tasks = tasks.ToArray();
		_quest.state = OtherQuestState.active;
		return _quest;
	}

	private static JsonArray SerializeIds(List<QuestData> _quests)
	{
		var result = new JsonArray();
		foreach (var quest in _quests)
			result.Add(quest.id);
		return result;
	}

	private static void DeserializeIds(JsonObject _data, string _key, List<QuestData> _quests)
	{
		// The list is cleared before reading, so a missing key leaves it empty rather than holding
		// stale quests.
		_quests.Clear();
		var ids = _data.Get<JsonArray>(_key);
		if (ids == null || QuestDatabase.Instance == null)
			return;
		foreach (var id in ids)
		{
			// Ids that fail to cast read as -1, and ids the database does not know are skipped.
			var quest = QuestDatabase.Instance[id.Cast(-1)];
			if (quest != null)
				_quests.Add(quest);
		}
	}

	private static OtherQuestInfo DeserializeQuest(JsonObject _data, string _key)
	{
		var data = _data.Get<JsonObject>(_key);
		// A missing key leaves the field null, so the quest is generated again on its next read.
		if (data == null)
			return null;
		var quest = new OtherQuestInfo();
		quest.Deserialize(data);
		return quest;
	}

	#endregion

	#region Serialization

	public override void BeforeDeserialize()
	{
		// The running orders of the old data are destroyed before the new data replaces them.
		StopQuests();
		// Story quests of the current player stay hidden until RestoreQuests plays the loaded
		// ones.
		if (Player.IsCurrent())
			CBQuest.available = false;
	}

	public override void Deserialize(JsonObject _data)
	{
		DeserializeIds(_data, "done", completeQuests);
		DeserializeIds(_data, "pend", pendingQuests);
		// Only stored here; RestoreQuests plays these quests after the player has loaded.
		playingData = _data.Get<JsonArray>("play");

		CarQuests = new List<CarQuestInfo>();
		var cars = _data.Get<JsonArray>("cars");
		if (cars != null)
		{
			foreach (JsonObject car in cars)
			{
				var quest = new CarQuestInfo();
				quest.Deserialize(car);
				CarQuests.Add(quest);
			}
		}
		DeletedCarQuestsManager.Clear();
		var deleted = _data.Get<JsonArray>("del");
		if (deleted != null)
		{
			foreach (JsonObject entry in deleted)
			{
				// Deleted entries refer to orders by their index in "cars", so "cars" is read
				// first and the keys are the very objects held in CarQuests.
				var quest = CarQuests.Get(entry.Get("i", -1), null);
				if (quest != null)
					DeletedCarQuestsManager[quest] = entry.Get("t", 0L);
			}
		}
		var active = _data.Get<JsonObject>("car");
		ActiveCarQuest = null;
		if (active != null)
		{
			ActiveCarQuest = new CarQuestInfo();
			ActiveCarQuest.Deserialize(active);
		}
		DeliveryRepaired = _data.Get("dr", false);

		TrainIsRepaired = _data.Get("tr", false);
		// The sign is kept: negative means the train is away and due back at the absolute value.
		currentTrainTimer = _data.Get("tt", 0L);
		trainQuest = DeserializeQuest(_data, "tq");
		TrainBonus.Clear();
		var bonus = _data.Get<JsonArray>("tb");
		if (bonus != null)
		{
			// Each inner array is one reward batch, matching one entry of TrainBonus.
			foreach (JsonArray rewards in bonus)
			{
				var items = new List<Item>();
				foreach (JsonObject item in rewards)
					items.Add(new Item(item));
				TrainBonus.Add(items.ToArray());
			}
		}

		FestivalIsRepaired = _data.Get("fr", false);
		festivalActive = _data.Get("fa", false);
		festivalQuest = DeserializeQuest(_data, "fq");
		// Applies the loaded festival state to the shared multiplier if this is the current
		// player.
		SetFestivalMultiplier();
	}

	public override JsonObject Serialize()
	{
		var data = new JsonObject();
		data["done"] = SerializeIds(completeQuests);
		data["pend"] = SerializeIds(pendingQuests);
		// If the loaded quests were not restored yet, the stored array is written back so their
		// progress is kept.
		var playing = playingData;
		if (playing == null)
		{
			playing = new JsonArray();
			foreach (var list in AllQuests)
			{
				foreach (var order in list.Orders)
					playing.Add(new JsonObject { { "id", order.OwnerQuest.id }, { "d", order.Serialize() } });
			}
		}
		data["play"] = playing;

		var cars = new JsonArray();
		foreach (var quest in CarQuests)
			cars.Add(quest.Serialize());
		data["cars"] = cars;
		var deleted = new JsonArray();
		foreach (var quest in DeletedCarQuestsManager)
			deleted.Add(new JsonObject { { "i", CarQuests.IndexOf(quest.Key) }, { "t", quest.Value } });
		data["del"] = deleted;
		// Optional keys are left out when empty, and Deserialize reads a missing key as null.
		if (ActiveCarQuest != null)
			data["car"] = ActiveCarQuest.Serialize();
		data["dr"] = DeliveryRepaired;

		data["tr"] = TrainIsRepaired;
		data["tt"] = currentTrainTimer;
		if (trainQuest != null)
			data["tq"] = trainQuest.Serialize();
		var bonus = new JsonArray();
		foreach (var rewards in TrainBonus)
		{
			var items = new JsonArray();
			foreach (var item in rewards)
				items.Add(item.Serialize());
			bonus.Add(items);
		}
		data["tb"] = bonus;

		data["fr"] = FestivalIsRepaired;
		data["fa"] = festivalActive;
		if (festivalQuest != null)
			data["fq"] = festivalQuest.Serialize();
		return data;
	}

	#endregion
}
