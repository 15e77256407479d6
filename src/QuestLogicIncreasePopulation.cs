/*
 * Objective that records the population at generation time and a target set between that value and
 * the current limit. The quest's cost is the gap between them. That gap scales the per-resident
 * reward and leads to abandonment when it is below AbandonTreshold. Progress is rechecked on every
 * population change.
 */
using System;
using UnityEngine;
using Prime31;
using Mimenia.SDK;
using Mimenia.SDK.Items;

[System.Serializable]
public class QuestLogicIncreasePopulation_Objective : Objective
{
	[NonSerialized]
	public int StartPopulation;

	[Tooltip("Процент от текущего значения населения и его максимумом. 1.0 - значит довести население до текущего максимума")]
	[Range(0, 1f)]
	public float Koef = 0.2f;

	[NonSerialized]
	public int TargetPopulation = 50;

	public override void OnGenerate ()
	{
		StartPopulation = Mimenia.SDK.Player.Current.Population.Value;
		// Example: value 100, limit 160, Koef 0.2 gives 100 + ceil(60 × 0.2) = 112. Because of the
		// ceiling, any positive gap adds at least one resident.
		TargetPopulation = StartPopulation + Mathf.CeilToInt((Mimenia.SDK.Player.Current.Population.Limit - StartPopulation) * (Koef));
	}

	public override JsonObject Serialize()
	{
		JsonObject json = base.Serialize();
		json["t"] = TargetPopulation;
		json["s"] = StartPopulation;
		return json;
	}

	public override void Deserialize ( JsonObject _data )
	{
		base.Deserialize(_data);
		// When a key is missing, the field keeps its current value.
		StartPopulation = _data.Get<int>("s", StartPopulation);
		TargetPopulation = _data.Get<int>("t", TargetPopulation);
	}
}

public class QuestLogicIncreasePopulation : QuestLogic<QuestLogicIncreasePopulation_Objective>
{
	public const string Name = "Quests/IncreasePopulation";
	public const string Description = "Поднять население на определенный уровень относительно текущих значений";

	[Tooltip("Награда за квест за каждого нового жителя")]
	public ItemFloat[] RewardPerMan;

	[Tooltip("Если население тербуется поднять ниже, чем на данное значение - квест отменяется")]
	public int AbandonTreshold = 10;

	public override int GetCost ()
	{
		return Obj.TargetPopulation - Obj.StartPopulation;
	}

	public override Mimenia.SDK.Items.Item[] GetBonusReward()
	{
		return ItemHelper.Convert(RewardPerMan, GetCost());
	}

	public override bool ShouldAbandon()
	{
		// A target of 112 from 100 is kept, while a gap of 8 falls below the default 10 and
		// abandons the quest.
		return Obj.TargetPopulation - Obj.StartPopulation < AbandonTreshold;
	}

	protected override void OnStart()
	{
		// Nothing is checked at start, so completion happens only after the next population
		// change.
		Mimenia.SDK.Player.Current.Population.OnValuesChanged += Check;
	}

	protected override void OnOwnerEnd ()
	{
		Mimenia.SDK.Player.Current.Population.OnValuesChanged -= Check;
	}

	void Check()
	{
		onProgressUpdate.Execute();

		if(Mimenia.SDK.Player.Current.Population.Value >= Obj.TargetPopulation)
			Complete();
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		// Progress is clamped at 0 if the population drops below the starting value.
		return new QuestActions.Objective(this,	Language.Get("QuestIncreasePopulation", Obj.TargetPopulation.ToString()),
			Language.Get("QuestIncreasePopulation_hint"), Icons.people.GetSprite(), Mathf.Max(0, Mimenia.SDK.Player.Current.Population.Value - Obj.StartPopulation), Obj.TargetPopulation - Obj.StartPopulation);
	}

	public override void Show()
	{
		ShopWindow.Show(Mimenia.SDK.Entities.EntityCategory.Residential);
	}
}
