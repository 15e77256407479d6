/*
 * Drives a customer that takes a generated quest, walks to a quest spot and waits there until the
 * quest is completed, rejected or clicked away. A static list shared by all customers caps how
 * many hold a quest-spot slot at once at MaxCustomers; finishing a quest frees a slot and lets
 * every other customer try to take it. After each quest a cooldown coroutine, run on the
 * controller, delays taking the next one, and both the quest and the cooldown deadline are saved
 * and restored. A level-up re-creates the view and retries the walk to the quest spot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using JetBrains.Annotations;
using UnityEngine;
using Prime31;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[RequireComponent(typeof(ComponentMapObject), typeof(ComponentFilter))]
public class EntityCustomer : EntityBase
{
    /// <summary>
    /// Upper limit on entries in CurrentCustomers, which counts customers already at the quest spot
    /// and those still walking there.
    /// </summary>
    private const byte		MaxCustomers = 2;
	private static List<EntityCustomer>	CurrentCustomers = new List<EntityCustomer>();

	[CanBeNull]
	public					QuestInfo	Quest;
	public int				ShowLevel { get; private set; }
	public int				QuestLevel { get; private set; }

	public event Action<EntityCustomer, QuestInfo>	OnSold;
	public event Action<EntityCustomer, QuestInfo>	OnRejected;
	public event Action<EntityCustomer>				OnArrived;

	public static event Action<EntityCustomer, QuestInfo>	OnGlobalSold;
	public static event Action<EntityCustomer, QuestInfo>	OnGlobalRejected;
	public static event Action<EntityCustomer>				OnGlobalArrived;

	public static Action<EntityCustomer, QuestInfo>	OnQuestRemind;

	/// <summary>
	/// Takes the fraction _level/18, clamped to 1, through an exponential in-out ease between 10
	/// and 120 and rounds the result; level 9 uses fraction 0.5, and every level from 18 up gives
	/// the same time as level 18.
	/// </summary>
	public ushort GetQuestWaitTime(int _level)
	{
		return (ushort)Math.Round(Easing.easeInOutExpo(10, 120, Math.Min(1, _level / 18f)));
	}

	private ushort			QuestWaitTime	{ get { return GetQuestWaitTime(Player.level); } }
	public bool				IsWaitingForQuest
	{
		get { return Quest != null && !isMoving && CurrentCustomers.Contains(this); }
	}

	private UnitPath		walkPath;
	private UnitPath		questPath;
	private GeneratorData	generator;
	private long			nextTimer;
	private TownUnit		unit;
	private bool			isMoving;
	private Coroutine		timer;
	private ComponentMapObjectData map;

	#region base init/start

	protected override void Init ()
	{
		base.Init ();

		// Reads the quest generator from the entity's database filter; when that filter is
		// missing, an error is logged and generator stays null.
		map = this.GetData<ComponentMapObjectData>();

		var filters = this.GetSettings<ComponentFilterSettings> ();
		var filter = filters.GetValue<FilterDatabaseLocalData>();
		if (filter == null)
		{
			Debug.LogError("EntityCustomer must have filter of type FilterDatabase");
			generator = null;
		}
		else
		{
			generator = filter.Entry as GeneratorData;
		}

		ShowLevel = FilterValues.GetValue (EntityData, "ShowLevel", 0);
		// QuestLevel is never below ShowLevel, so a customer has a view before it can be sent to a
		// quest.
		QuestLevel = Mathf.Max (ShowLevel, FilterValues.GetValue(EntityData, "QuestLevel", 0));

		// Unsubscribed in Destroy.
		Player.OnLevelUp += OnLevelUp;
	}

	/// <summary>
	/// Retries creating the view and then tries to walk to the quest spot, without instant
	/// placement.
	/// </summary>
	private void OnLevelUp(Player _player)
	{
		ViewObjectCreate ();
		TrySendToQuest (false);
	}

	public override void Start ()
	{
		base.Start ();

		TakeQuest ();
	}

	#endregion

	public bool TryCompleteQuest ()
	{
		if (Quest == null || !Controller.Player.CitizenQuests.complete(Quest)) { return false; }

		// Quest is copied first because CompleteQuest clears it, and the events still need the
		// finished quest; the reward is taken while Quest is still set.
		var quest = Quest;

		TakeReward ();

		CompleteQuest();

		OnGlobalSold.Execute(this, quest);

		OnSold.Execute(this, quest);

		return true;
	}

	private void TakeReward()
	{
		var items = new List<Item>();
		foreach (var reward in Quest.rewards)
		{
			if (reward.type != QuestRewardType.Items) { continue; }

			items.Add(new Item(reward.itemID, reward.itemCount));
		}
		Player.Current.Items.AddItems(items);
	}

	public bool TryRejectQuest()
	{
		if (Quest == null) { return false; }

		var quest = Quest;

		Controller.Player.CitizenQuests.forceReject(this.Quest);

		CompleteQuest ();

		OnGlobalRejected.Execute(this, quest);

		OnRejected.Execute(this, quest);

		return true;
	}

	/// <summary>
	/// A new quest is generated only when none is held and the cooldown deadline has passed.
	/// </summary>
	private void TakeQuest()
	{
		if (Quest == null && nextTimer <= Clocks.time)
		{
			Quest = Player.Current.CitizenQuests.GenerateQuest (generator);
			Debug.Log("Taken new quest: " + Quest);
			TrySendToQuest (ViewObject == null);
		}
	}

	/// <summary>
	/// Resetting nextTimer to 0 makes StartTimer set a fresh deadline of now plus QuestWaitTime.
	/// The customer then gives up its slot, returns to wandering the walk path, and every other
	/// customer retries the freed slot.
	/// </summary>
	private void CompleteQuest()
	{
		Quest = null;
		nextTimer = 0;

		StartTimer ();

		CurrentCustomers.Remove(this);

		unit.MoveAround (walkPath, walkPath.GetFirst());
		isMoving = false;

		foreach (var entity in Controller.GetEntities<EntityCustomer>())
		{
			if(entity != this) { entity.TrySendToQuest(false); }
		}
	}

	/// <summary>
	/// Fails when the player is below QuestLevel, there is no view or quest, all MaxCustomers slots
	/// are taken, or this customer already holds a slot. A non-instant send walks the quest path,
	/// and OnStop raises arrival later. An instant send places the view at a random point of a
	/// random quest node and raises arrival at once. Either way the slot is claimed immediately.
	/// </summary>
	private bool TrySendToQuest(bool _instant)
	{
		if (Player.level < QuestLevel || ViewObject == null || Quest == null || CurrentCustomers.Count >= MaxCustomers || CurrentCustomers.Contains(this)) { return false; }

		if (!_instant)
		{
			unit.MoveAround(questPath);
			isMoving = true;
		}
		else
		{
			var node = questPath.GetRandom();
			ViewObjectPosition = node.Point.GetRandomPoint();
			unit.MoveAround(questPath, node.Point);
			isMoving = false;
			map.IsClickableReset(this);
			OnGlobalArrived.Execute(this);
			OnArrived.Execute(this);
		}
		CurrentCustomers.Add(this);
		return true;
	}

	public void SetPath(UnitPath _questPath, UnitPath _walkPath)
	{
		walkPath = _walkPath;
		questPath = _questPath;
	}

	#region unit events

	/// <summary>
	/// A click on a waiting customer runs only CompleteQuest: no reward, no quest completion or
	/// rejection call, and no sold or rejected events.
	/// </summary>
	protected bool OnClick(bool _isOwner)
	{
		if (!IsWaitingForQuest) { return false; }

		CompleteQuest();
		return true;
	}

	/// <summary>
	/// isMoving is set only for the walk toward the quest spot, so the arrival events fire at the
	/// end of that walk and not on stops while wandering the walk path.
	/// </summary>
	protected void OnStop(Unit _unit)
	{
		if (isMoving)
		{
			isMoving = false;
			map.IsClickableReset(this);
			OnGlobalArrived.Execute(this);
			OnArrived.Execute(this);
		}

		// The remind callback fires on every stop while a quest is held and a view exists.
		if (Quest != null && OnQuestRemind != null && ViewObject != null)
		{
			OnQuestRemind(this, Quest);
		}
	}

	#endregion

	#region timer

	/// <summary>
	/// An existing positive deadline, such as one restored by Deserialize, is kept; a new one is
	/// set only when nextTimer is 0 or less. The timer check keeps a single coroutine running.
	/// </summary>
	private void StartTimer()
	{
		if (nextTimer <= 0)
		{
			nextTimer = Clocks.time + QuestWaitTime;
		}
		map.IsClickableSet(this, false, 5);
		if (timer == null) { timer = Controller.StartCoroutine(doTimer()); }
	}

	/// <summary>
	/// Waits out the remaining seconds and then tries TakeQuest; for example, a deadline of 130 at
	/// Clocks.time 100 waits 30 seconds. Clearing timer lets StartTimer launch the next coroutine.
	/// </summary>
	private IEnumerator doTimer()
	{
		if (nextTimer > Clocks.time) { yield return new WaitForSeconds(nextTimer - Clocks.time); }
		TakeQuest();

		nextTimer = 0;
		timer = null;
	}

	#endregion

	protected override GameObject ViewObjectInstantiate(EntityData _entity)
	{
		// Below ShowLevel no view is created; otherwise the unit is created and its stop event is
		// hooked.
		if (Player.level < ShowLevel) { return null; }

		unit = Unit.Create<TownUnit>(_entity.prefab);
		unit.OnStop += OnStop;
		return unit.gameObject;
	}

	public override void Destroy (bool _isClearing = false, bool _removeViewObject = true)
	{
		// Stops any pending cooldown coroutine and drops the level-up subscription before the base
		// cleanup.
		if (timer != null) { Controller.StopCoroutine(timer); }
		Player.OnLevelUp -= OnLevelUp;
		base.Destroy (_isClearing, _removeViewObject);
	}

	#region serialization

	protected override void OnViewEnable ()
	{
		base.OnViewEnable ();

		// Tries instant placement at the quest spot first; if that fails and a walk path is set,
		// the view is placed at a random walk node and starts wandering.
		if (!TrySendToQuest(true) && walkPath != null)
		{
			map.IsClickableSet(this, false, 5);
			var node = walkPath.GetRandom();
			if (node.Point != null)
			{
				ViewObjectPosition = node.Point.GetRandomPoint ();
				unit.MoveAround(walkPath, node.Point);
			}
		}

		ViewObject.GetComponent<MapObject>().Draggable = false;
	}

	protected override void OnViewDisable ()
	{
		base.OnViewDisable ();

		// Without a view the customer can't stand at the quest spot, so its slot is freed.
		CurrentCustomers.Remove (this);
	}

	public override void Deserialize (JsonObject _data)
	{
		base.Deserialize (_data);

		JsonObject questJson = _data.Get<JsonObject>("qst", null);
		if (questJson != null)
		{
			Quest = Player.CitizenQuests.LoadQuest(questJson);
			Debug.Log("Loaded quest: " + Quest);
		}

		// When "nxt" is missing, the deadline becomes the current time, so StartTimer keeps it and
		// the coroutine calls TakeQuest without waiting.
		nextTimer = _data.Get ("nxt", Clocks.time);
		StartTimer ();
	}

	public override JsonObject Serialize ()
	{
		var data = base.Serialize();
		if (Quest != null)
		{
			data["qst"] = Quest.Serialize();
		}

		// A deadline that has already passed is not written, so on load it becomes the current
		// time.
		if (nextTimer >= Clocks.time) { data["nxt"] = nextTimer; }

		return data;
	}

	#endregion
}
