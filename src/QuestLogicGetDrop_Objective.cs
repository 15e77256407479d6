/*
 * Holds the target item and amount for a quest to collect drops. The amount comes from the chance
 * that the player's buildings drop the item and from the Koef multiplier. The target is saved as
 * serialized item JSON under "i".
 */
using System;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using JetBrains.Annotations;
using Prime31;
using UnityEngine;

[Serializable]
public class QuestLogicGetDrop_Objective : Objective
{
	[Tooltip("Множитель, из которого высчитывается количество необходимого для сбора дропа.Koef = 23 при шансе дропа 10% будет означать, что игроку нужно собрать 2.3 -> 3 предмета.")]
	public float Koef = 30f;
	private Item target;

	[NotNull]
	public Item Target
	{
		get
		{
			// Created on first read as one unit of the basic currency, so the getter never returns
			// null.
			if(target == null)
				target = new Item(ItemDatabase.instance.basicCurrencyId, 1);
			return target;
		}
		set { target = value; }
	}
	
	public void Generate([NotNull] ItemData _item)
	{
		if (_item == null)
			return;
		float dropChance = 0;
		int currencyId = ItemDatabase.instance.basicCurrencyId;
		ToolsDropper.ItemKeys info = ToolsDropper.GetDropperInfo(_item.id);
		foreach (ToolsDropper.KeyInfo key in info.Info)
		{
			// Only droppers priced in the basic currency take part. If none apply, the chance
			// stays 0 and so does the target count.
			if (EntityHelper.Price(key.Entity).id != currencyId)
				continue;
			int count = 0;
			foreach (EntityBase entity in Player.Current.Entities.GetEntities())
			{
				if (entity.EntityData == key.Entity)
					count++;
			}
			// Combines the chance of at least one drop across all owned droppers. For example, one
			// type with chance 0.1 owned twice gives 1-0.9^2=0.19. With Koef 30 that is 5.7, which
			// rounds up to a target of 6.
			dropChance = 1-(1-dropChance) * (float)Math.Pow(1-key.Chance, count);
		}
		Target = new Item(_item, Mathf.CeilToInt(dropChance * Koef));
	}

	public override JsonObject Serialize()
	{
		JsonObject dic = base.Serialize();
		dic["i"] = Target.Serialize();
		return dic;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		Target = new Item(_data.Get("i", (JsonObject)null));
	}
}
