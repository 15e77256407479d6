using System;
using System.Collections.Generic;
using Mimenia.SDK.Items;

/// <summary>
/// Where tools and other drops come from: entities whose recipes produce an item, and the items clicker types drop.
/// </summary>
public static class ToolsDropper
{
	public class KeyInfo
	{
		public EntityData Entity;
		public float Chance;
	}

	public class ItemKeys
	{
		public EntityData[] Entities;
		public IEnumerable<KeyInfo> Info;
	}

	/// <summary>
	/// Entities producing the item; each finished job drops it, so the chance per entity is 1.
	/// </summary>
	public static ItemKeys GetDropperInfo(int _itemId)
	{
		var entities = new List<EntityData>();
		var info = new List<KeyInfo>();
		var item = ItemDatabase.instance[_itemId];
		if (item != null)
		{
			foreach (EntityData entity in EntityDatabase.instance.entries)
			{
				if (item.GetRecipe(entity) == null)
					continue;
				entities.Add(entity);
				info.Add(new KeyInfo { Entity = entity, Chance = 1f });
			}
		}
		return new ItemKeys { Entities = entities.ToArray(), Info = info };
	}

	/// <summary>
	/// One of every item the clicker type drops.
	/// </summary>
	public static Item[] GetAllDropItems(int _clickerType)
	{
		var result = new List<Item>();
		if (ClickerManager.Instance == null)
			return result.ToArray();
		foreach (ItemData item in ItemDatabase.instance.entries)
		{
			if (Array.IndexOf(ClickerManager.Instance.GetProducer(item.id), _clickerType) >= 0)
				result.Add(new Item(item, 1));
		}
		return result.ToArray();
	}
}
