/*
 * While the quest is active, each collection from any producer has a DropChance chance to add one
 * ItemToGet. This continues until the inventory count reaches the target. Progress is always read
 * from the inventory, so items already held count toward the target. The collect handler is
 * attached in OnQuestBegin and detached in OnQuestEnd.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;

public class QuestLogicGetRandomDrop : QuestLogic
{
	public const string Name = "Quests/GetRandomDrop";
	public const string Description = "Требуется собрать определенное количество предметов, которые становятся случайным дропом со зданий пока квест активен.";

	public Mimenia.SDK.Items.Item ItemToGet;

	[Range(0f, 1f)]
	public float DropChance = 0.01f;

	protected override void OnStart()
	{
		if(GetProgress() >= (int)ItemToGet.Count)
			Complete();
	}

	protected override void OnQuestBegin()
	{
		EntityProducer.OnCollect += OnCollect;
	}

	protected override void OnQuestEnd()
	{
		EntityProducer.OnCollect -= OnCollect;
	}

	void OnCollect(EntityProducer _entityProducer)
	{
		int progress = GetProgress();

		// The collection passes only when Random.value is at or below DropChance; with 0.01, that
		// is about one collection in a hundred.
		if(progress >= (int)ItemToGet.Count || UnityEngine.Random.value > DropChance)
			return;

		Mimenia.SDK.Player.Current.Items.AddItem(ItemToGet.id, 1, null);

		// Counts the added item locally instead of reading the inventory again.
		if((++progress) >= (int)ItemToGet.Count)
			Complete();
	}

	int GetProgress()
	{
		return Mimenia.SDK.Player.Current.Items.ItemCount(ItemToGet.id);
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(this,	Language.Get("QuestGetRandomDrop") + ": " + ItemToGet.Data.name.Localize(),
			Language.Get("QuestGetRandomDrop_hint"), ItemToGet.Data.icon, GetProgress(), (int)ItemToGet.Count);
	}

	public override void Show()
	{
		List<EntityProducer> producers = Mimenia.SDK.Player.Current.Entities.GetEntities<EntityProducer>();

		if(producers.Count == 0)
			return;

		// Ready producers are preferred; if none are ready, the nearest producer of any state is
		// shown.
		List<EntityProducer> producersReady = producers.FindAll(t => t.IsReady());

		GameCamera.instance.ShowObject(GameCamera.instance.FindNearest(producersReady.Count > 0 ? producersReady : producers).ViewObjectTransform);
	}
}
