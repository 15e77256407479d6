using System;
using Mimenia.SDK;
using Mimenia.SDK.Entities;

/// <summary>
/// Population of the city: the residents of its buildings (Value) and the room its buildings make
/// (Limit). Counted from the player's entities as they are created and destroyed; buildings under
/// construction count only in IncompletePopulationInfo.
/// </summary>
public class Population : PlayerStored
{
	public const string NameShort = "pop";
	public const string NameFull = "Population";

	public struct PopulationInfo
	{
		public int Value;
		public int Limit;
	}

	public static event Action<int> OnValuesUP;
	public static event Action<int> OnValuesDown;
	public static event Action<int> OnLimitUP;

	public event Action OnValuesChanged;

	public int Value { get; private set; }
	public int Limit { get; private set; }

	/// <summary>
	/// Residents ("population") and room ("limit") an entity adds, from its Values filter.
	/// </summary>
	public static PopulationInfo GetPopulationInfo(EntityData _data)
	{
		return new PopulationInfo
		{
			Value = FilterValues.GetValue(_data, "population", 0),
			Limit = FilterValues.GetValue(_data, "limit", 0)
		};
	}

	/// <summary>
	/// What the buildings the current player has under construction will add.
	/// </summary>
	public static PopulationInfo IncompletePopulationInfo
	{
		get
		{
			var info = new PopulationInfo();
			foreach (var builder in Player.Current.Entities.GetEntities<EntityBuilder>())
			{
				var add = GetPopulationInfo(builder.EntityData);
				info.Value += add.Value;
				info.Limit += add.Limit;
			}
			return info;
		}
	}

	private void OnEnable()
	{
		EntityBase.OnEntityCreate += OnEntityCreate;
		EntityBase.OnEntityDestroy += OnEntityDestroy;
	}

	private void OnDisable()
	{
		EntityBase.OnEntityCreate -= OnEntityCreate;
		EntityBase.OnEntityDestroy -= OnEntityDestroy;
	}

	private void OnEntityCreate(EntityBase _entity)
	{
		Change(_entity, 1);
	}

	private void OnEntityDestroy(EntityBase _entity, bool _isClearing)
	{
		Change(_entity, -1);
	}

	private void Change(EntityBase _entity, int _sign)
	{
		if (Player == null || _entity.Controller != Player.Entities || _entity is EntityBuilder)
			return;

		var info = GetPopulationInfo(_entity.EntityData);
		if (info.Value == 0 && info.Limit == 0)
			return;

		Value += _sign * info.Value;
		Limit += _sign * info.Limit;

		if (_sign > 0)
		{
			if (info.Value > 0)
				OnValuesUP.Execute(info.Value);
			if (info.Limit > 0)
				OnLimitUP.Execute(info.Limit);
		}
		else if (info.Value > 0)
		{
			OnValuesDown.Execute(info.Value);
		}
		OnValuesChanged.Execute();
	}
}
