/*
 * Holds entity entries together with per-category settings and a component manager, and answers
 * lookups by id, name, category and behaviour class. Recipe queries go through Recipes, which
 * reads each entry's ComponentJobQueueSettings, so GetProducer, GetUsers and GetNews only see
 * entries that have such settings. GetNews walks every entry's shop packs and recipes to list what
 * a given level unlocks.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using UnityEngine;

/// <summary>
/// Database of entities (buildings, decorations, citizens...) with their components and category settings.
/// </summary>
public class EntityDatabase : Database
{
	[Serializable]
	public class CategorySettings
	{
		public EntityCategory category;
		public Sprite Icon;
		public List<ScriptableObject> Components = new List<ScriptableObject>();
	}

	/// <summary>
	/// What becomes available at a level.
	/// </summary>
	public class NewsReport
	{
		public class EntityCapacity
		{
			public EntityData Entity;
			public int Count;
		}

		public List<EntityData> NewEntities = new List<EntityData>();
		public List<ItemData> NewReceipes = new List<ItemData>();
		public List<EntityCapacity> IncreasedCapacity = new List<EntityCapacity>();
	}

	public List<CategorySettings> categorySettings = new List<CategorySettings>();

	[SerializeField]
	private DBComponentManager components;

	public DBComponentManager Components
	{
		// The manager is created on first access and kept in the serialized field, so later calls
		// reuse it.
		get { return components ?? (components = DBComponentManager.Create(this)); }
	}

	public static EntityDatabase instance
	{
		get { return DataManager.entities; }
	}

	public new EntityData this[int id]
	{
		// The cast assumes every entry is an EntityData; an unknown id gives null from the base
		// indexer, and the cast keeps it null.
		get { return (EntityData)base[id]; }
	}

	public EntityData this[string name]
	{
		get { return (EntityData)entries.Find(e => e != null && e.name == name); }
	}

	public List<DatabaseEntry> GetByCategory(params EntityCategory[] _categories)
	{
		return entries.FindAll(e => Array.IndexOf(_categories, ((EntityData)e).Category) >= 0);
	}

	public List<DatabaseEntry> GetByBehaviour<T>() where T : EntityBase
	{
		return entries.FindAll(e => ((EntityData)e).GetBehaviour() == typeof(T));
	}

	public CategorySettings GetSettings(EntityCategory _category)
	{
		return categorySettings.Find(e => e.category == _category);
	}

	/// <summary>
	/// First entity with a recipe producing the item.
	/// </summary>
	public EntityData GetProducer(int _itemId)
	{
		foreach (EntityData entity in entries)
		{
			if (Recipes(entity).Exists(r => r.Item != null && r.Item.id == _itemId))
				return entity;
		}
		return null;
	}

	/// <summary>
	/// Entities with a recipe consuming the item.
	/// </summary>
	public List<EntityData> GetUsers(int _itemId)
	{
		var result = new List<EntityData>();
		foreach (EntityData entity in entries)
		{
			if (Recipes(entity).Exists(r => r.Components != null && r.Components.Exists(c => c.id == _itemId)))
				result.Add(entity);
		}
		return result;
	}

	public static NewsReport GetNews(int _level)
	{
		var report = new NewsReport();
		foreach (EntityData entity in instance.entries)
		{
			var packs = entity.shopPacks;
			if (packs != null)
			{
				for (int i = 0; i < packs.Length; i++)
				{
					if (packs[i].level != _level)
						continue;
					// A level matching the first pack means the entity first appears then; a later
					// pack only counts when it raises maxSelfCount over the pack before it, e.g.
					// counts 2 then 4 at this level report capacity 4.
					if (i == 0)
						report.NewEntities.Add(entity);
					else if (packs[i].maxSelfCount > packs[i - 1].maxSelfCount)
						report.IncreasedCapacity.Add(new NewsReport.EntityCapacity { Entity = entity, Count = packs[i].maxSelfCount });
				}
			}
			foreach (var recipe in Recipes(entity))
			{
				// The Contains check lists a recipe item once even when several entities produce
				// it.
				if (recipe.Level == _level && recipe.Item != null && recipe.Item.Data != null && !report.NewReceipes.Contains(recipe.Item.Data))
					report.NewReceipes.Add(recipe.Item.Data);
			}
		}
		return report;
	}

	private static List<ItemCraftData> Recipes(EntityData _entity)
	{
		var settings = _entity.GetSettings<ComponentJobQueueSettings>();
		// Entries without job-queue settings yield an empty list, so callers can query it without
		// null checks.
		return settings != null && settings.RecipeList != null ? settings.RecipeList : new List<ItemCraftData>();
	}

	public override string GetCategory(byte _index)
	{
		return ((EntityCategory)_index).ToString();
	}
}
