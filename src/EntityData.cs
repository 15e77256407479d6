using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using UnityEngine;

/// <summary>
/// Description of a building or unit: category, view prefab, behaviour class, components and shop packs.
/// </summary>
public class EntityData : DatabaseEntry
{
	[Flags]
	public enum CanBuyResult
	{
		OK = 0,
		AllGood = 0,
		FailLimitReached = 1,
		FailPoplulationLimit = 2,
		FailInsufficientLevel = 4,
		FailCustom = 8
	}

	public struct CanBuyInfo
	{
		public CanBuyResult Type;
		/// <summary>
		/// Localisation keys of the failures, separated by commas.
		/// </summary>
		public string Message;

		public static implicit operator CanBuyResult(CanBuyInfo _info)
		{
			return _info.Type;
		}
	}

	public EntityCategory Category;
	public GameObject prefab;
	/// <summary>
	/// Name of the EntityBase class that entities of this entry are made of.
	/// </summary>
	public string Behaviour;
	public EntityData Parent;
	/// <summary>
	/// Shop packs in the order of their levels.
	/// </summary>
	public EntityBuildData[] shopPacks = new EntityBuildData[0];

	[NonSerialized]
	private Type behaviourType;
	[NonSerialized]
	private List<ScriptableObject> components;

	public Type GetBehaviour()
	{
		if (behaviourType == null && !string.IsNullOrEmpty(Behaviour))
		{
			var assembly = typeof(EntityBase).Assembly;
			behaviourType = assembly.GetType(Behaviour) ?? Array.Find(assembly.GetTypes(), t => t.Name == Behaviour);
		}
		return behaviourType;
	}

	/// <summary>
	/// Components of the category, and those the behaviour class asks for with RequireComponent.
	/// </summary>
	public override List<ScriptableObject> ComponentList()
	{
		if (components != null)
			return components;

		components = new List<ScriptableObject>(EntityConnections.CategoryComponentList(Category));
		for (var type = GetBehaviour(); type != null; type = type.BaseType)
		{
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), false))
			{
				foreach (var required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
				{
					if (required == null || !typeof(iComponent).IsAssignableFrom(required))
						continue;
					var component = (ScriptableObject) EntityDatabase.instance.Components.RequestComponent(required);
					if (!components.Contains(component))
						components.Add(component);
				}
			}
		}
		return components;
	}

	public override string GetCategoryKey()
	{
		return Category.ToString();
	}

	public override void SetCategory(byte _categoryID)
	{
		Category = (EntityCategory) _categoryID;
	}

	/// <summary>
	/// The pack of the highest level the player has reached, or null below the first one.
	/// </summary>
	public EntityBuildData GetPack(Player _player)
	{
		if (_player == null)
			_player = Player.Current;

		EntityBuildData pack = null;
		foreach (var candidate in shopPacks)
		{
			if (candidate.level <= _player.level && (pack == null || candidate.level >= pack.level))
				pack = candidate;
		}
		return pack;
	}

	public CanBuyInfo CanBuy(Player _player)
	{
		if (_player == null)
			_player = Player.Current;

		var info = new CanBuyInfo();
		var pack = GetPack(_player);
		if (pack == null)
		{
			info.Type |= CanBuyResult.FailInsufficientLevel;
		}
		else
		{
			var owned = _player.Entities.GetEntities(this).Count + _player.Entities.GetEntitiesInStorage(id).Count;
			if (pack.maxSelfCount > 0 && owned >= pack.maxSelfCount)
				info.Type |= CanBuyResult.FailLimitReached;
			if (pack.PopulationRequired > _player.Population.Value)
				info.Type |= CanBuyResult.FailPoplulationLimit;
		}

		var residents = Population.GetPopulationInfo(this).Value;
		if (residents > 0 && _player.Population.Value + Population.IncompletePopulationInfo.Value + residents > _player.Population.Limit)
			info.Type |= CanBuyResult.FailCustom;

		info.Message = info.Type.ToString().Replace(" ", string.Empty);
		return info;
	}

	public int GetMaximum(Player _player)
	{
		var pack = GetPack(_player);
		return pack != null ? pack.maxSelfCount : 0;
	}

	public int GetMinLevel()
	{
		return shopPacks.Length > 0 ? shopPacks[0].level : 0;
	}

	public int GetBuildTime(Player _player)
	{
		var pack = GetPack(_player);
		return pack != null ? pack.time : 0;
	}

	public int GetBuildReward(Player _player)
	{
		var pack = GetPack(_player);
		return pack != null ? pack.expOnBuild : 0;
	}

	public Item GetPrice(Player _player)
	{
		var pack = GetPack(_player);
		return pack != null ? pack.Item : new Item(ItemDatabase.instance.basicCurrency, 0);
	}

	/// <summary>
	/// What the entity cost: the price of the current pack, or of the first one.
	/// </summary>
	public Item GetSellPrice(Player _player)
	{
		var pack = GetPack(_player) ?? (shopPacks.Length > 0 ? shopPacks[0] : null);
		return pack != null ? pack.Item : new Item(ItemDatabase.instance.basicCurrency, 0);
	}

	public EntityData GetParent(Player _player)
	{
		return Parent;
	}
}
