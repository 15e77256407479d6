using System;
using Mimenia.SDK.Items;

/// <summary>
/// Shop pack of an entity from a player level on: price, build time, experience and how many may be owned.
/// </summary>
[Serializable]
public class EntityBuildData
{
	public int level;
	public int time;
	public ItemData itemType;
	public int price;
	public int expOnBuild;
	public int maxSelfCount;
	public int PopulationRequired;

	public Item Item
	{
		get { return new Item(itemType, price); }
	}
}
