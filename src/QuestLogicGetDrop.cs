/*
 * Quest that asks the player to hold a set count of one item type. OnGenerate picks a random item
 * from those whose MinLevel the player has reached, and the objective sets the count. OnStart
 * completes at once if the inventory already holds enough. Otherwise it subscribes to item
 * updates, and each update for the target id refreshes progress and checks again. When the owner
 * ends, it unsubscribes and removes the target items from the inventory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Items;

public class QuestLogicGetDrop : QuestLogic<QuestLogicGetDrop_Objective>
{
	public const string Name = "Quests/GetDrop";
	public const string Description = "Получить предмет определенного типа. Количество генерируется относительно шанса случайного дропа с непремиум зданий.";

	[Serializable]
	public struct ItemLevelInfo
	{
		[Tooltip("Небходимый тип предмета")]
		public ItemData Item;

		[Tooltip("Минимальный уровень, после которого начинают появляться квесты на данный тип предмета")]
		public int MinLevel;

		public bool CheckCondition()
		{
			return Mimenia.SDK.Player.Current.level >= MinLevel;
		}
	}

	[Tooltip("Список возможных предметов для выдачи задания")]
	public ItemLevelInfo[] PossibleItems;

	public ItemFloat[] RewardPerItem;

	public override Mimenia.SDK.Items.Item[] GetBonusReward()
	{
		// The bonus scales with the target count: a target of 5 passes 5 to ItemHelper.Convert
		// together with RewardPerItem.
		return ItemHelper.Convert(RewardPerItem, (int)Obj.Target.Count);
	}

	protected override void OnGenerate()
	{
		// Only items whose level gate passes for the current player can be picked.
		List<ItemData> possibilities = new List<ItemData>(PossibleItems.Length);

		foreach(ItemLevelInfo info in PossibleItems)
		{
			if(info.CheckCondition())
				possibilities.Add(info.Item);
		}

		Obj.Generate(possibilities.GetRandom());
	}

	public override bool ShouldAbandon()
	{
		return (Obj.Target.Data == null || (int)Obj.Target.Count <= 0);
	}

	protected override void OnStart()
	{
		if(CheckCondition())
		{
			Complete();
			return;
		}

		// Subscribes only when the quest is not already complete, and OnOwnerEnd removes this
		// handler.
		Mimenia.SDK.Player.Current.Items.ItemsUpdatedEvent += CheckItem;
	}

	bool CheckCondition()
	{
		return Mimenia.SDK.Player.Current.Items.ItemCount(Obj.Target.id) >= (int)Obj.Target.Count;
	}

	protected override void OnOwnerEnd ()
	{
		Mimenia.SDK.Player.Current.Items.ItemsUpdatedEvent -= CheckItem;
		// The items are taken under the "questTaken" reason after the handler is removed, so
		// CheckItem no longer runs for this quest.
		Mimenia.SDK.Player.Current.Items.RemoveItem(Obj.Target, null, "questTaken");
	}

	void CheckItem(int _pId, int _pCount)
	{
		// The count argument is ignored, and progress is read again from the inventory total for
		// the target id.
		if(_pId != Obj.Target.id)
			return;
		
		onProgressUpdate.Execute();

		if(CheckCondition())
			Complete();
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(this,	Language.Get("QuestGetDrop") + ": " + Obj.Target.name.CapitalLocalize() + " x " + Obj.Target.Count, Language.Get("QuestGetDrop_hint"), Mimenia.SDK.Player.Current.Items.ItemCount(Obj.Target.id), (int)Obj.Target.Count);
	}

	public override void Show()
	{
		ToolsDropper.ItemKeys keys = ToolsDropper.GetDropperInfo(Obj.Target.id);

		if(keys.Entities.Length == 0)
		{
			Debug.LogWarning("Not dropper entities found!");
			return;
		}

		// Focuses the camera on the first drop-source entity type the player owns, then stops.
		foreach (ToolsDropper.KeyInfo key in keys.Info)
		{
			List<Mimenia.SDK.Entities.EntityBase> entities = Mimenia.SDK.Player.Current.Entities.GetEntities(key.Entity);

			if(entities.Count > 0)
			{
				SoaringText.instance.Init(Language.Get("QuestGetDrop_show"));

				ShowObject(entities);
				return;
			}
		}

		Language.Get("QuestGetDrop_buy", keys.Entities.First().name);

		// Falls back to opening the shop on the first drop-source entity's category.
		ShopWindow.instance.Open();
		ShopWindow.instance.changeCategory(keys.Entities.First());
	}
}
