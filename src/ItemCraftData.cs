using System;
using System.Collections.Generic;
using Mimenia.SDK.Items;

/// <summary>
/// A recipe: the product, its ingredients, the time in seconds and the required level.
/// </summary>
[Serializable]
public class ItemCraftData
{
	public Item Item;
	public List<Item> Components = new List<Item>();
	public int Time;
	public int Level;

	public ItemCraftData()
	{
	}

	public ItemCraftData(Item _item)
	{
		Item = _item;
	}
}
