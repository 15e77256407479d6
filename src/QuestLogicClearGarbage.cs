/*
 * Sets up a quest to remove a share of the clickable garbage on the player's map. When the quest
 * is generated, the objective counts the garbage and scales that count by Koef to get a target. It
 * saves the target and progress under short JSON keys. The quest logic counts each garbage removal
 * while it is subscribed and completes once progress reaches the target.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using JetBrains.Annotations;
using Prime31;
using UnityEngine;

[System.Serializable]
public class QuestLogicClearGarbage_Objective : Objective
{
	/// <summary>
	/// Not serialized by Unity, but saved and restored through Serialize and Deserialize under keys
	/// "t" and "p".
	/// </summary>
	[System.NonSerialized]
	public int GarbageCount;
	[System.NonSerialized]
	public int Progress;
	[Tooltip("Коэффициент, показывающий процент мусора, который необходимо удалить")]
	[Range(0.0f, 1f)]
	public float Koef;

	public override void OnGenerate()
	{
		// Only clickable garbage is counted, so garbage the player can't click doesn't raise the
		// target. For example, Koef 0.4 with 10 clickable pieces gives 4.
		int count = 0;
		foreach (EntityBase entity in Player.Current.Entities.GetEntities())
		{
			EntityGarbage garbage = entity as EntityGarbage;
			if (garbage != null && garbage.GetData<ComponentMapObjectData>().IsClickable)
				count++;
		}

		GarbageCount = Mathf.RoundToInt(Koef * count);
	}

	public override JsonObject Serialize()
	{
		JsonObject dic = base.Serialize();
		dic["p"] = Progress;
		dic["t"] = GarbageCount;
		return dic;
	}
	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		Progress = _data.Get("p", 0);
		// A missing target defaults to 1, not 0.
		GarbageCount = _data.Get("t", 1);
	}
}

public class QuestLogicClearGarbage : QuestLogic<QuestLogicClearGarbage_Objective>
{
	public const string Name = "Quests/ClearGarbage";

	public const string Description = "Очистить определенный процент мусора на карте";

	public ItemFloat[] RewardPerClick;

	protected override void OnQuestBegin()
	{
		base.OnQuestBegin();
		// Unsubscribed in OnEnd.
		EntityGarbage.OnRemoved += OnRemoved;
	}

	public override bool ShouldAbandon()
	{
		// Maps with too little garbage give a target under 3, and the quest is dropped.
		return Obj.GarbageCount < 3;
	}

	protected override void OnStart()
	{
		// Covers a restored quest whose progress already meets the target.
		if (Obj.Progress >= Obj.GarbageCount)
			Complete();
	}

	protected override void OnEnd()
	{
		EntityGarbage.OnRemoved -= OnRemoved;
	}

	private void OnRemoved([NotNull] EntityGarbage _entityGarbage)
	{
		// Every removed garbage counts, whether or not it was clickable.
		Obj.Progress++;
		onProgressUpdate.Execute();
		if (Obj.Progress >= Obj.GarbageCount)
			Complete();
	}

	public override int GetCost()
	{
		// The cost is twice the target and also scales the per-click bonus reward.
		return Obj.GarbageCount * 2;
	}

	public override Item[] GetBonusReward()
	{
		return ItemHelper.Convert(RewardPerClick, GetCost());
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(this, Language.Get("QuestClearGarbage") + " x " + Obj.GarbageCount, Language.Get("QuestClearGarbage_hint"),
			Icons.basket.GetSprite(), Obj.Progress, Obj.GarbageCount);
	}

	public override void Show()
	{
		ShowObject(Player.Current.Entities.GetEntities(e => (e is EntityGarbage) && e.GetData<ComponentMapObjectData>().IsClickable), false);
	}
}
