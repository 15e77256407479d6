/*
 * Runs several kinds of map entity: citizens that walk between buildings and carry quests,
 * tappable clicker objects, collectables that use up lives, and crafters driven by a job queue.
 * All citizens share a static customer list, capped at MaxCustomers. They also share a single
 * timer coroutine on the current player. Each finished or rejected quest frees a slot and
 * schedules another citizen to take one. A citizen's movement cycle runs through StartMoving, then
 * OnStop, then either a greeting or hiding inside the building, then exitBuildingTimer bringing it
 * back out.
 */
using Prime31;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using JetBrains.Annotations;

[RequireComponent(typeof (ComponentMapObject), typeof (ComponentFilter))]
public class EntityCitizen : EntityBase, TutorialActionMoveReactor
{
	/// <summary>
	/// The static events fire before the per-instance events. Both receive the quest captured
	/// before CompleteQuest clears it.
	/// </summary>
	public static event Action<EntityCitizen, QuestInfo> OnGlobalSold;
	public static event Action<EntityCitizen, QuestInfo> OnGlobalRejected;
	
	public event Action<EntityCitizen, QuestInfo> OnSold;
	public event Action<EntityCitizen, QuestInfo> OnRejected;
	
	private EntityBase target;
	private EntityBase targetPrevious;
	/// <summary>
	/// Setting the same value does nothing, so targetPrevious always holds the last different
	/// target. StartMoving uses it to avoid walking to the same building twice in a row.
	/// </summary>
	public EntityBase Target
	{
		get
		{
			return target;
		}
		set
		{
			if (value == target)
				return;
			targetPrevious = target;
			target = value;
		}
	}
	
	private string[] joyAnims = {"stay_joy", "stay_joy2"};
	
	private const byte MaxCustomers = 6;
	/// <summary>
	/// Evaluated on every read from the current player's quest settings, with the player level
	/// bound to L, then truncated to int.
	/// </summary>
	private static int QuestWaitTime
	{
		get
		{
			return (int) Player.Current.CitizenQuests.QuestWaitTime.Evaluate(
				new Expression.Arg("L", Player.Current.level)
			);
		}
	}
	
	[CanBeNull] public QuestInfo Quest;
	/// <summary>
	/// A citizen counts as waiting only while it both holds a quest and is registered in the shared
	/// list. TakeQuest and GiveQuest set both, and CompleteQuest clears both.
	/// </summary>
	public bool IsWaitingForQuest
	{
		get
		{
			return Quest != null && CurrentCustomers.Contains(this);
		}
	}
	public static Action<EntityCitizen, QuestInfo> OnQuestRemind;
	private GeneratorData generator;
	public GeneratorData Generator
	{
		get { return generator; }
	}
	
	/// <summary>
	/// The Clocks.time at which the timer hands out the next quest. Zero means nothing is
	/// scheduled.
	/// </summary>
	[NonSerialized] private static long nextTimer;
	[NonSerialized] protected TownUnit unit;
	/// <summary>
	/// Shared by all citizens. TakeQuest keeps it below MaxCustomers, but GiveQuest ignores that
	/// cap.
	/// </summary>
	[NonSerialized] private static List<EntityCitizen> CurrentCustomers = new List<EntityCitizen>();
	
	private static Coroutine timer;
	
	private ComponentMapObjectData map;

	/// <summary>
	/// Before a load, the schedule is reset and any running timer is stopped. After the current
	/// player loads, every citizen tries TakeQuest in shuffled order, so which citizens win the
	/// limited slots is random.
	/// </summary>
	static EntityCitizen()
	{
		Player.OnBeforeLoad += (_player, _b) =>
		{
			nextTimer = 0;
			if (timer != null)
			{
				Player.Current.StopCoroutine(timer);
				timer = null;
			}
		};
		Player.OnAfterLoaded += (_player, _b) =>
		{
			if (!_player.IsCurrent())
				return;
			var _citizens = _player.Entities.GetEntities<EntityCitizen>();
			foreach (var _citizen in _citizens.Shuffle())
				_citizen.TakeQuest();
		};
	}
	
	/// <summary>
	/// The generator comes from the FilterDatabase entry. It becomes null if that filter is missing
	/// or its entry is not a GeneratorData.
	/// </summary>
	protected override void Init()
	{
		base.Init();
		
		IsTemporary = true;
		
		map = GetData<ComponentMapObjectData>();
		map.IsDraggable = false;
		map.IsClickableSet(this, true, 5);
		
		GameCamera.instance.onDragCellProgress += CancelMoving;
		
		var _filter = this.GetSettings<ComponentFilterSettings>();
		var _filterDatabaseLocalData = _filter.GetValue<FilterDatabaseLocalData>();
		if (_filterDatabaseLocalData == null)
		{
			Debug.LogError("EntityCustomer must have filter of type FilterDatabase");
			generator = null;
		}
		else generator = _filterDatabaseLocalData.Entry as GeneratorData;
	}
	/// <summary>
	/// Runs while the camera drags a cell. If the object being dragged is this citizen's target, a
	/// new random target is chosen. It returns true in every case.
	/// </summary>
	bool CancelMoving()
	{
		if (Map.instance.CurrenltyDragged == null)
			return true;
		if (Target == Map.instance.CurrenltyDragged.data.Entity)
			StartMoving();
		return true;
	}
	public override void Start()
	{
		base.Start();
		TakeQuest();
	}

	static readonly EntityCategory[] possibleTargets =
	{
		EntityCategory.Administration,
		EntityCategory.Factory,
		EntityCategory.House,
	};
	
	/// <summary>
	/// Returns false with no side effects when there is no quest or the quest manager refuses
	/// completion.
	/// </summary>
	public bool TryCompleteQuest()
	{
		if (Quest == null || !Controller.Player.CitizenQuests.complete(Quest))
			return false;
		
		var _quest = Quest;
		TakeReward();
		CompleteQuest();
		Extensions.Execute(OnGlobalSold, this, _quest);
		Extensions.Execute(OnSold, this, _quest);
		return true;
	}

	/// <summary>
	/// Only rewards of type Items are granted here. They are added in a single AddItems call.
	/// </summary>
	void TakeReward()
	{
		var _list = new List<Item>();
		foreach (var _reward in Quest.rewards)
			if (_reward.type == QuestRewardType.Items)
				_list.Add(new Item(_reward.itemID, _reward.itemCount));
		Controller.Player.Items.AddItems(_list);
	}

	/// <summary>
	/// Needs nothing but a held quest, and grants no reward.
	/// </summary>
	public bool TryRejectQuest()
	{
		if (Quest == null)
			return false;
		var _quest = Quest;
		Controller.Player.CitizenQuests.forceReject(Quest);
		CompleteQuest();
		Extensions.Execute(OnGlobalRejected, this, _quest);
		Extensions.Execute(OnRejected, this, _quest);
		return true;
	}

	/// <summary>
	/// An idle citizen never takes a quest. Taking one is also skipped if the citizen already holds
	/// a quest, six customers are waiting, it is already listed, or its player is not current.
	/// </summary>
	protected virtual void TakeQuest()
	{
		if (CurrentEntityState == EntityState.IDLE)
			return;
		
		if (Quest != null || CurrentCustomers.Count >= MaxCustomers || CurrentCustomers.Contains(this) || !Player.IsCurrent())
			return;
 
		Quest = Player.Current.CitizenQuests.GenerateQuest(generator);
		CurrentCustomers.Add(this);
		
		Extensions.Execute(OnQuestRemind, this, Quest);
	}

	/// <summary>
	/// Force-rejects any held quest first, and generates a new one when the argument is null.
	/// Unlike TakeQuest, it does not check the idle state or the customer cap.
	/// </summary>
	public void GiveQuest(QuestInfo _quest = null)
	{
		if (Quest != null)
			Controller.Player.CitizenQuests.forceReject(Quest);
		
		Quest = _quest ?? Player.Current.CitizenQuests.GenerateQuest(generator);
		if (!CurrentCustomers.Contains(this))
			CurrentCustomers.Add(this);
		
		Extensions.Execute(OnQuestRemind, this, Quest);
	}

	/// <summary>
	/// Stopping the view's coroutines cancels a pending Hello or Joy before Joy restarts.
	/// StartTimer then schedules a quest for some other citizen.
	/// </summary>
	private void CompleteQuest()
	{
		Quest = null;
		CurrentCustomers.Remove(this);
		if (ViewObject)
			ViewObject.StopAllCoroutines();
		StartTimer();
		PlayJoy();
	}

	/// <summary>
	/// The hierarchy check matters because Unity cannot start a coroutine on an inactive object.
	/// </summary>
	public void PlayHello()
	{
		if (ViewObject != null && ViewObject.gameObject.activeInHierarchy)
			ViewObject.StartCoroutine(Hello());
	}

	/// <summary>
	/// OnStop clears Target before this runs, so the MoveStart at the end picks a fresh random
	/// building.
	/// </summary>
	IEnumerator Hello()
	{
		MoveStop();
		unit.appearance.PlayCustomAnimation("stay_hello", true);
		yield return new WaitForSeconds(3f);
		MoveStart();
	}

	public void PlayJoy()
	{
		if (ViewObject != null)
			ViewObject.StartCoroutine(Joy());
	}

	IEnumerator Joy()
	{
		MoveStop();
		unit.appearance.PlayCustomAnimation(joyAnims.GetRandom(), true);
		yield return new WaitForSeconds(5f);
		MoveStart();
	}

	/// <summary>
	/// Does nothing while the unit is already moving, so a path under way is never restarted.
	/// </summary>
	public void MoveStart()
	{
		if (unit == null || unit.IsMoving)
			return;
		StartMoving(Target);
	}

	/// <summary>
	/// OnStop is detached before stopping, so this deliberate stop does not trigger hiding or
	/// greeting.
	/// </summary>
	public void MoveStop()
	{
		if (unit == null || !unit.IsMoving)
			return;
		DisapplyOnStop();
		unit.Stop();
	}

	public virtual void TutorialMoveBegin()
	{
		MoveStop();
	}
	public virtual void TutorialMoveEnd()
	{
		if (CurrentEntityState != EntityState.IDLE)
			MoveStart();
	}

	/// <summary>
	/// Records whether OnStop is subscribed to unit.OnStop, so Apply and Disapply never add or
	/// remove it twice.
	/// </summary>
	private bool onStopApplied;

	protected void DisapplyOnStop()
	{
		if (!onStopApplied)
			return;
		unit.OnStop -= OnStop;
		onStopApplied = false;
	}

	protected void ApplyOnStop()
	{
		if (onStopApplied)
			return;
		unit.OnStop += OnStop;
		onStopApplied = true;
	}

	#region Movement

	private static EntityData _festival;
	/// <summary>
	/// Looked up by name once and cached. A null result is looked up again on the next access.
	/// </summary>
	static EntityData festival
	{
		get
		{
			if (_festival != null)
				return _festival;
			return _festival = EntityDatabase.instance["Festival"];
		}
	}
	private static EntityData _railway;
	static EntityData railway
	{
		get
		{
			if (_railway != null)
				return _railway;
			return _railway = EntityDatabase.instance["Railway"];
		}
	}
	
	/// <summary>
	/// Only administration, factory and house entities qualify. The festival counts only while its
	/// multiplier is above 1, and the railway never counts.
	/// </summary>
	private bool Match(EntityBase _entityBase)
	{
		if (!possibleTargets.Contains(_entityBase.EntityData.Category))
			return false;
		if (_entityBase.EntityData == festival)
			return CBQuestManager.currentFestivalMultiplier > 1f;
		if (_entityBase.EntityData == railway)
			return false;
		return true;
	}
	
	/// <summary>
	/// With no argument, a random matching building is chosen, excluding the current target, or the
	/// previous one if there is none. For example, with candidates A, B and C and current target B,
	/// the choice is made from A and C. Without a quest, the citizen walks into the building,
	/// through the pre-entrance to the entrance if one is specified. With a quest, it stops
	/// outside.
	/// </summary>
	protected virtual void StartMoving(EntityBase _target = null)
	{
		if (ViewObject == null || CurrentEntityState == EntityState.IDLE)
			return;
		if (_target == null)
		{
			var _targets = Player.Entities.GetEntities(Match);
			_targets.Remove(target != null ? target : targetPrevious);
			Target = _targets.GetRandom();
		}
		else Target = _target;
		
		ApplyOnStop();
		
		if (Target != null)
		{
			bool _pathWay = false;
			var _targetMapData = Target.GetData<ComponentMapObjectData>();
			var _targetObjectSetting = _targetMapData.Settings;
			if (Quest == null)
			{
				if (_targetObjectSetting != null && _targetObjectSetting.SpecifyEntrance)
				{
					_pathWay = unit.Move(
						Target.ViewObjectPosition + _targetObjectSetting.PreEntrancePosition,
						Target.ViewObjectPosition + _targetObjectSetting.EntrancePosition
					);
				}
				else
				{
					_pathWay = unit.Move(Target.ViewObjectPosition);
				}
			}
			else
			{
				if (_targetObjectSetting != null && _targetObjectSetting.SpecifyEntrance)
				{
					_pathWay = unit.Move(Target.ViewObjectPosition + _targetObjectSetting.PreEntrancePosition);
				}
				else if (_targetObjectSetting != null)
				{
					// Picks a point on the edge of the footprint grown by one cell: one axis is
					// fixed at plus or minus half, the other is random. For MapSize x=2, z=3, the
					// first branch gives x in [-1.5, 1.5] and z = ±2.
					Vector3 _offset;
					if (UnityEngine.Random.value >= .5f)
						_offset = new Vector3(
							UnityEngine.Random.Range(-.5f, .5f) * (_targetMapData.MapSize.x + 1f),
							0f,
							(UnityEngine.Random.value >= .5f ? -.5f : .5f) * (_targetMapData.MapSize.z + 1f)
						);
					else
						_offset = new Vector3(
							(UnityEngine.Random.value >= .5f ? -.5f : .5f) * (_targetMapData.MapSize.x + 1f),
							0f,
							UnityEngine.Random.Range(-.5f, .5f) * (_targetMapData.MapSize.z + 1f)
						);
					_pathWay = unit.Move(Target.ViewObjectPosition + _offset);
				}
				else
					_pathWay = unit.Move(Target.ViewObjectPosition);
			}
			
			// When no path is found or there is no target, the citizen wanders within a 2-by-2
			// extent around its current position.
			if (!_pathWay)
				unit.MoveAround(ViewObjectPosition, Vector2.one * 2);
		}
		else
		{
			unit.MoveAround(ViewObjectPosition, Vector2.one * 2);
		}

		// OnQuestRemind is raised again each time a citizen holding a quest sets off.
		if (Quest != null && ViewObject != null)
		{
			Extensions.Execute(OnQuestRemind, this, Quest);
		}
	}

	/// <summary>
	/// Without a quest, arrival means entering the building: the view is removed and recreated
	/// later. With a quest, the citizen greets and then heads somewhere new.
	/// </summary>
	protected void OnStop(Unit _unit)
	{
		if (unit.IsMoving) return;
		if (Quest == null)
		{
			ViewObjectDestroy();
			// If the player object is inactive, no timer starts and the view stays destroyed.
			moveOutTimer = Player.gameObject.activeInHierarchy ? Player.StartCoroutine(exitBuildingTimer()) : null;
		}
		else
		{
			Target = null;
			PlayHello();
		}
	}

	Coroutine moveOutTimer;
	/// <summary>
	/// After 9 to 20 seconds, the citizen reappears at the target's pre-entrance or position. If
	/// the target is gone or being dragged, it reappears at the default position instead.
	/// </summary>
	IEnumerator exitBuildingTimer()
	{
		yield return new WaitForSeconds(UnityEngine.Random.Range(9f, 20f));
		if (Target && (Map.instance.CurrenltyDragged == null || Map.instance.CurrenltyDragged.data.Entity != Target))
		{
			var _settings = Target.GetSettings<ComponentMapObjectSettings>();
			if (_settings != null && _settings.SpecifyEntrance)
				ViewObjectCreate(Target.ViewObjectWorldPosition + _settings.PreEntrancePosition);
			else ViewObjectCreate(Target.ViewObjectWorldPosition);
		}
		else ViewObjectCreate();
		moveOutTimer = null;
	}

	#endregion

	/// <summary>
	/// A deadline is set only if none is pending, so repeated completions do not push it later.
	/// Only one timer coroutine runs at a time.
	/// </summary>
	private static void StartTimer()
	{

		if (nextTimer <= 0)
			nextTimer = Clocks.time + QuestWaitTime;

		if (timer == null)
			timer = Player.Current.StartCoroutine(doTimer());
	}

	/// <summary>
	/// Polls once a second until the deadline passes, then offers a quest to a random citizen
	/// without one. It keeps going while slots remain and a candidate existed, pushing the deadline
	/// forward: with a wait of 60, a deadline of T+60 becomes T+120. Otherwise it resets and exits
	/// until the next StartTimer.
	/// </summary>
	private static IEnumerator doTimer()
	{
		var wfs = new WaitForSeconds(1f);
		while (true)
		{
			while (nextTimer > Clocks.time)
				yield return wfs;

			var ctz = Player.Current.Entities.GetEntities<EntityCitizen>();
			ctz.RemoveAll(t => t.Quest != null);
			var next = ctz.GetRandom();
			if (next != null)
				next.TakeQuest();
			
			if (CurrentCustomers.Count < MaxCustomers && next != null)
			{
				nextTimer += QuestWaitTime;
				yield return null;
			}
			else
			{
				nextTimer = 0;
				timer = null;
				yield break;
			}
		}
	}

	/// <summary>
	/// Views come from a "Mobs" spawn pool created on first use, with one prefab pool per prefab
	/// name that preloads one instance. The TownUnit is initialised again on each spawn and OnStop
	/// is attached.
	/// </summary>
	protected override GameObject ViewObjectInstantiate(EntityData _entity)
	{
		SpawnPool _sp;
		if (!PoolManager.Pools.TryGetValue("Mobs", out _sp))
		{
			_sp = PoolManager.Pools.Create("Mobs");
			_sp.dontReparent = false;
		}
		PrefabPool _pp;
		if (!_sp.prefabPools.TryGetValue(_entity.prefab.name, out _pp))
		{
			_pp = new PrefabPool(_entity.prefab.transform) {preloadAmount = 1};
			_sp.CreatePrefabPool(_pp);
		}
		var _t = _pp.SpawnInstance(Vector3.zero, Quaternion.identity);
		unit = _t.GetComponent<TownUnit>() ?? _t.gameObject.AddComponent<TownUnit>();
		unit.InitManual();
		ApplyOnStop();
		return unit.gameObject;
	}

	/// <summary>
	/// Clears the back-reference and bubbles before returning the transform to the pool. If the
	/// pool is absent, it falls back to the base destructor.
	/// </summary>
	protected override void ViewObjectDestructor()
	{
		ViewObject.Entity = null;
		Bubbles.HideAll(ViewObjectTransform);
		SpawnPool _sp;
		if (PoolManager.Pools.TryGetValue("Mobs", out _sp))
			_sp.Despawn(ViewObjectTransform, _sp.transform);
		else base.ViewObjectDestructor();
	}

	/// <summary>
	/// Leaves the customer list and unsubscribes from camera drags so a destroyed citizen stops
	/// reacting.
	/// </summary>
	public override void Destroy(bool _isClearing = false, bool _removeViewObject = true)
	{
		if (moveOutTimer != null)
			Player.StopCoroutine(moveOutTimer);
		CurrentCustomers.Remove(this);
		GameCamera.instance.onDragCellProgress -= CancelMoving;
		base.Destroy(_isClearing, _removeViewObject);
	}

	/// <summary>
	/// Every time the view appears, the citizen starts moving and its map object is put on the
	/// clicker layer.
	/// </summary>
	protected override void OnViewEnable()
	{
		base.OnViewEnable();
		StartMoving();
		map.mapObject.gameObject.layer = LayersManager.clickerLayer;
	}
	protected override void OnViewDisable()
	{
		DisapplyOnStop();
		unit.Stop();
		base.OnViewDisable();
	}

	/// <summary>
	/// Going idle stops movement and rejects the quest, which frees a slot and starts the timer.
	/// Any other state resumes movement. Before the player has loaded, quests are left to the
	/// OnAfterLoaded handler.
	/// </summary>
	protected override void OnAfterStateChanged(EntityState _newState)
	{
		switch (_newState)
		{
			case EntityState.IDLE:
				DisapplyOnStop();
				MoveStop();
				TryRejectQuest();
				break;
			default:
				StartMoving();
				if (Player.Loaded)
					TakeQuest();
				break;
		}
	}

}

namespace Mimenia.SDK.Entities
{
	public class EntityClicker : EntityGarbage
	{
		public bool IsAvailable = false;
		/// <summary>
		/// True maps to the PRODUCE state and false to IDLE, both applied through StateChange.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return isActive;
			}
			set
			{
				isActive = value;
				StateChange(value ? EntityState.PRODUCE : EntityState.IDLE);
			}
		}
		private bool isActive;
		
		private ComponentMapObjectData map;
		
		protected override void Init()
		{
			base.Init();
			
			map = GetData<ComponentMapObjectData>();
			map.OnSelectFirst += OnTap;
			
			IsAvailable = true;
		}

		/// <summary>
		/// Consumes the tap whenever the clicker is active. It deactivates only if ClickerManager
		/// accepts the click.
		/// </summary>
		private bool OnTap(bool _b)
		{
			if (IsActive)
			{
				if (ClickerManager.Instance.DoClick(this))
				{
					IsActive = false;
				}
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Entering IDLE or STORE plays idle, and re-entering it plays harvest. Any other state
		/// plays grow, or ready when repeated. Clicking is enabled only in those other states.
		/// </summary>
		protected override EntityState OnStateChanged(EntityState _newState)
		{
			switch (_newState)
			{
				case EntityState.IDLE:
				case EntityState.STORE:
					anims.SwitchToState(CurrentEntityState != _newState ? "idle" : "harvest");
					map.IsClickableSet(this, false, 0);
					break;
				default:
					anims.SwitchToState(CurrentEntityState != _newState ? "grow" : "ready");
					map.IsClickableSet(this, true, 15);
					break;
			}
			return _newState;
		}

		/// <summary>
		/// Left empty, so the base view-enable behaviour does not run.
		/// </summary>
		protected override void OnViewEnable()
		{
		}

		/// <summary>
		/// Returns null instead of building save data.
		/// </summary>
		public override JsonObject Serialize()
		{
			return null;
		}
	}
	
	[RequireComponent(typeof(ComponentMapObject), typeof(ComponentFilter), typeof(ComponentAnimator))]
	public abstract class EntityCollectable : EntityBase
	{
		public byte LivesMax { get; protected set; }
		public ItemData ItemRequired { get; protected set; }
		public byte Lives { get; protected set; }

		protected ComponentAnimatorData anims;

		public static event Func<EntityCollectable, bool, bool> OnCollect;
		private Coroutine CurrentAnimation;
		public static event Func<EntityCollectable, IEnumerator> OnCollectAnimation;
		public static event Action<EntityCollectable> OnCollected;

		/// <summary>
		/// When this returns null, Init stops early, leaving both lives at zero and anims unset.
		/// </summary>
		FilterValuesLocalData GetFilter()
		{
			var _settings = Filter<FilterValuesGlobalData, FilterValuesLocalData>.GetLocals(EntityData);
			if (_settings == null)
			{
				Debug.LogError("FilterValues not found!");
				return null;
			}
			return _settings;
		}
		
		protected EntityCollectable() : base()
		{
		}
		protected override void Init()
		{
			base.Init();

			var _filter = GetFilter();
			if (_filter == null)
				return;
			LivesMax = _filter.GetValue<byte>("Lives", 1);
			ItemRequired = _filter.GetValue<ItemData>("Required");
			Lives = LivesMax;
			anims = GetData<ComponentAnimatorData>();
		}

		/// <summary>
		/// Refuses while a collect animation is running. Otherwise it needs at least one required
		/// item, if any is set.
		/// </summary>
		public virtual bool CanCollect()
		{
			if (CurrentAnimation != null)
				return false;
			if (ItemRequired == null)
				return true;
			return Player.Items.ItemCount(ItemRequired.id) > 0;
		}
		/// <summary>
		/// The required item is removed before any animation, so it cannot be spent twice.
		/// DoCollect refunds it if the collect is vetoed. Invoking the multicast OnCollectAnimation
		/// returns the last handler's enumerator.
		/// </summary>
		public virtual bool Collect(bool _forced = false)
		{
			if (CurrentAnimation != null)
				return false;
			var _removeItem = !_forced && ItemRequired != null;
			if (_removeItem && !Player.Items.CanRemoveItem(ItemRequired.id, 1))
				return false;
			if (_removeItem)
				Player.Items.RemoveItem(ItemRequired.id, 1, null, "GC");
			
			if (OnCollectAnimation != null)
			{
				var _anim = OnCollectAnimation(this);
				if (_anim != null)
				{
					Player.StartCoroutine(CompleteCollection(_anim, () => DoCollect(_removeItem, _forced)));
					return true;
				}
			}
			return DoCollect(_removeItem, _forced);
		}

		/// <summary>
		/// A false result from the OnCollect handlers cancels the collect and refunds the item. At
		/// zero lives, the entity is destroyed but keeps its view, which then scales down and is
		/// removed after 0.8 seconds.
		/// </summary>
		private bool DoCollect(bool _removeItem, bool _forced = false)
		{
			if (!Extensions.Execute(OnCollect, this, _forced, Extensions.FuncMode.All, true))
			{
				if (_removeItem)
					Player.Items.AddItem(ItemRequired.id, 1, ViewGameObject, ProcessMethod.Refund, DisplayType.Normal);
				return false;
			}
			CollectLivesChange();
			Extensions.Execute(OnCollected, this);
			
			if (Lives <= 0 && ViewGameObject != null)
			{
				Destroy(_removeViewObject: false);
				TweenScaleMulti.Begin(ViewGameObject, .8f, ViewObjectTransform.localScale, Vector3.one, Vector3.one * 1.1f,
					Vector3.zero);
				UnityEngine.Object.Destroy(ViewGameObject, .8f);
			}
			
			return true;
		}

		/// <summary>
		/// CurrentAnimation stays set while the animation runs, which blocks overlapping collects.
		/// </summary>
		private IEnumerator CompleteCollection(IEnumerator _anim, Action _onComplete)
		{
			CurrentAnimation = Player.StartCoroutine(_anim);
			yield return CurrentAnimation;
			CurrentAnimation = null;
			_onComplete();
		}

		/// <summary>
		/// Lives never drop below zero.
		/// </summary>
		protected virtual void CollectLivesChange()
		{
			if (Lives > 0)
				Lives--;
		}

		public override JsonObject Serialize()
		{
			var _obj = base.Serialize();
			_obj.Add("lv", Lives);
			return _obj;
		}

		public override void Deserialize(JsonObject _data)
		{
			base.Deserialize(_data);
			// A missing "lv" key restores full lives.
			Lives = _data.Get("lv", LivesMax);
		}
	}
	
	[RequireComponent(typeof (ComponentJobQueue), typeof (ComponentAnimator))]
	public class EntityCrafter : EntityBase
	{
		/// <summary>
		/// A click claims a drop only when the selection targets this object. The animator plays
		/// "start" when production begins and "end" only once no job remains.
		/// </summary>
		protected override void Init()
		{
			base.Init();
			var _data = GetData<ComponentJobQueueData>();
			if (_data != null)
			{
				var _mo = GetData<ComponentMapObjectData>();
				if (_mo != null)
					_mo.OnSelectFirst += _b => OnClick(_data, _b);
				var anim = GetData<ComponentAnimatorData>();
				if (anim != null)
				{
					_data.OnProduceBegin += (_, __) => anim.SwitchToState("start");
					_data.OnProduceFinish += (_, __) =>
					{
						if (!_data.GotJob()) anim.SwitchToState("end");
					};
				}
			}
		}
		
		private bool OnClick(ComponentJobQueueData _data, bool _isSelf)
		{
			return _isSelf && _data.ClaimDrop();
		}
	}
}
