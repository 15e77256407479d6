/*
 * Fills the owner's entity target list from the current player's entities by ID, by entity type or
 * by category, orders it, and makes sure each target has a view object and colliders. With
 * AutoUpdate on, the action registers itself under its Root, and any entity creation or
 * destruction then rebuilds the targets of every registered action. The registration ends when the
 * Root stops or when a later non-updating select runs under it.
 */
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Entities;
using Mimenia.SDK;
using Mimenia.SDK.Tutorial;


public class TutorialActionSetTarget : TutorialAction
{
	public const string Name = "Targets/EntitySelect";
	public const string Description = "Выбирает сущность/сущности на карте по определённому условию. Найденные сущности используются в других функциях.";

	public SortType Type;

	public enum SortType : byte
	{
		ByEntity = 0,
		ByID = 1,
		ByCategory = 2
	}

	public OrderType Order;

	/// <summary>
	/// Numeric values are what Unity serializes, so they must stay fixed even though they are not
	/// in order.
	/// </summary>
	public enum OrderType : byte
	{
		NoChanged = 0,
		Reversed = 4,
		LeftToRight = 1,
		RightToLeft = 2,
		Random = 3
	}

	[Tooltip("Автоматически обновлять список целей при изменении их числа на карте")]
	public bool AutoUpdate;

	/// <summary>
	/// Auto-updating selects, at most one per Root key.
	/// </summary>
	private static readonly Dictionary<ITutorialStageController, TutorialActionSetTarget> Listeners = new Dictionary<ITutorialStageController, TutorialActionSetTarget>(32);

	public ushort[] Data = new ushort[1];

	/// <summary>
	/// These subscriptions are never removed here; with no listeners UpdateTargets does nothing.
	/// </summary>
	static TutorialActionSetTarget()
	{
		EntityBase.OnEntityCreate += OnCreate;
		EntityBase.OnEntityDestroy += OnDestroy;
	}

	protected override string Autoname()
	{
		// Only Data[0] is shown in the name, read according to Type.
		if (Data.Length == 0) return base.Autoname();
		switch (Type)
		{
		case SortType.ByID:
			return base.Autoname() + ": " + Data[0];
		case SortType.ByEntity:
			return base.Autoname() + ": " + EntityDatabase.instance[Data[0]];
		case SortType.ByCategory:
			return base.Autoname() + ": " + ((EntityCategory)Data[0]);
		}
		return base.Autoname();
	}

	protected override void Begin()
	{
		GetTargets(Owner.Targets, Type, Order, Data);
		foreach (var entity in Owner.Targets)
		{
			entity.ViewObjectCreate();
			var mapObjectData = entity.GetData<ComponentMapObjectData>();
			if (mapObjectData != null)
			{
				mapObjectData.mapObject.RequestColliders();
			}
		}
		GameCamera.UpdateRestrictions();
		Complete();
		if (!AutoUpdate)
		{
			Root.OnStopEvent -= OnStop;
			Listeners.Remove(Root);
		} else {
			Root.OnStopEvent += OnStop;
			Listeners.Replace(Root, this);
		}
	}

	static void OnDestroy(EntityBase _entityBase, bool _b)
	{
		UpdateTargets();
	}

	static void OnCreate(EntityBase _entityBase)
	{
		UpdateTargets();
	}

	static void OnStop(ITutorialStageController _tutorialStageController)
	{
		Listeners.Remove(_tutorialStageController);
		_tutorialStageController.OnStopEvent -= OnStop;
	}

	static void UpdateTargets()
	{
		foreach (TutorialActionSetTarget listener in Listeners.Values)
		{
			GetTargets(listener.Owner.Targets, listener.Type, listener.Order, listener.Data);
		}
	}

	public static void GetTargets(List<EntityBase> _list, SortType _type, params ushort[] _data)
	{
		_list.Clear();

		// Each Data entry adds its matches in turn, so repeated or overlapping entries yield
		// duplicate targets.
		foreach (ushort value in _data)
		{
			switch (_type)
			{
			case SortType.ByID:
				EntityBase entity = Player.Current.Entities.GetEntityByID(value);
				if (entity != null)
				{
					_list.Add(entity);
				}
				break;
			case SortType.ByEntity:
				var ofKind = Player.Current.Entities.GetEntities(EntityDatabase.instance[value]);
				if (ofKind != null)
				{
					_list.AddRange(ofKind);
				}
				break;
			case SortType.ByCategory:
				// Category values are cut to a byte first, so 258 becomes category 2.
				var inCategory = Player.Current.Entities.GetEntities((EntityCategory)((byte)value));
				if (inCategory != null)
				{
					_list.AddRange(inCategory);
				}
				break;
			}
		}
	}

	public static void GetTargets(List<EntityBase> _list, SortType _type, OrderType _order, params ushort[] _data)
	{
		GetTargets(_list, _type, _data);
		SortTargets(_list, _order);
	}

	public static void SortTargets(List<EntityBase> _list, OrderType _order)
	{
		switch (_order)
		{
			case OrderType.NoChanged:
			return;

			case OrderType.Random:
			var remaining = new List<EntityBase>(_list);
			_list.Clear();
			// Draws a random remaining element each pass, so every order is possible and nothing
			// repeats.
			while (remaining.Count > 0)
			{
				var i = Random.Range(0, remaining.Count);
				_list.Add(remaining[i]);
				remaining.RemoveAt(i);
			}
			break;

			case OrderType.Reversed:
			var original = new List<EntityBase>(_list);
			_list.Clear();
			for (int i = original.Count - 1; i >= 0; i--)
			{
				_list.Add(original[i]);
			}
			break;

			case OrderType.LeftToRight:
			_list.Sort(SortL2R);
			break;

			case OrderType.RightToLeft:
			_list.Sort(delegate(EntityBase e1, EntityBase e2) {
				return SortL2R(e2, e1);
			});
			break;
		}
	}

	static int SortL2R(EntityBase _e1, EntityBase _e2)
	{
		// Projects both view positions onto the camera's right axis; with right (1,0,0) and x
		// values of 2 and 5, f is -3 and the first entity sorts earlier.
		Vector3 axis = GameCamera.instance.camera.transform.right;
		float f = Vector3.Dot(axis, _e1.ViewObjectPosition) - Vector3.Dot(axis, _e2.ViewObjectPosition);
		return System.Math.Sign(f);
	}


}
