using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using UnityEngine;

/// <summary>
/// Description of an item or resource.
/// </summary>
public class ItemData : DatabaseEntry
{
	public ItemCategory Category;
	public int BasicPrice;
	public float ExpOnUse;
	public int Level;
	public bool Weightless;
	public int TagMask;

	/// <summary>
	/// Recipe of the first entity producing this item, or null.
	/// </summary>
	public ItemCraftData Recipe
	{
		get
		{
			var producer = EntityDatabase.instance != null ? EntityDatabase.instance.GetProducer(id) : null;
			return producer != null ? GetRecipe(producer) : null;
		}
	}

	public ItemCraftData GetRecipe(EntityData _producer)
	{
		var settings = _producer != null ? _producer.GetSettings<ComponentJobQueueSettings>() : null;
		return settings != null ? settings.GetRecipe(this) : null;
	}

	public bool GotTag(string _tag)
	{
		int bit = ItemDatabase.instance.Tags.IndexOf(_tag);
		return bit >= 0 && (TagMask & (1 << bit)) != 0;
	}

	/// <summary>
	/// Some entity the player can build at his level has a recipe for this item at his level.
	/// </summary>
	public bool CanBeProduced(Player _player)
	{
		foreach (EntityData entity in EntityDatabase.instance.entries)
		{
			var recipe = GetRecipe(entity);
			if (recipe != null && recipe.Level <= _player.level && entity.GetMinLevel() <= _player.level)
				return true;
		}
		return false;
	}

	/// <summary>
	/// One piece of the item.
	/// </summary>
	public static implicit operator Item(ItemData _data)
	{
		return _data != null ? new Item(_data, 1) : null;
	}

	public override List<ScriptableObject> ComponentList()
	{
		return null;
	}

	public override string GetCategoryKey()
	{
		return Category.ToString();
	}

	public override void SetCategory(byte _categoryID)
	{
		Category = (ItemCategory)_categoryID;
	}
}
