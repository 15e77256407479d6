/*
 * Objective to unlock one area, identified by AreaIndex. In Auto mode a new quest targets the
 * cheapest locked area at quest begin. InitObjectives may pick again, also skipping areas whose
 * Level is not below the player's level. The quest abandons when no target exists. It completes on
 * the unlock event for that index, or at start when the area is already unlocked; only Auto mode
 * saves the index under "i".
 */
using System;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Prime31;
using UnityEngine;

public class QuestLogicBuyArea : QuestLogic
{
	public new const string Name = "Quests/BuyArea";
	public new const string Description = "Купить определённую территорию";

	public enum SelectionKind
	{
		[Tooltip("Выбор зоны покупки вручную")]
		Manual,
		[Tooltip("Выбирает самую дешевую ещё не купленную зону")]
		Auto,
	}

	public SelectionKind Kind;

	public int AreaIndex = -1;

	private Area Target
	{
		get { return AreaManager.instance[AreaIndex]; }
		// A null area is stored as index -1.
		set { AreaIndex = value != null ? value.Index : -1; }
	}
	
	public ItemFloat[] RewardPerCoin = new ItemFloat[0];

	public override Item[] GetBonusReward()
	{
		if (RewardPerCoin.Length == 0 || Target == null)
			return null;

		// The bonus is derived from RewardPerCoin and the target's Price.
		return RewardPerCoin.Convert(Target.Price);
	}

	protected override void OnQuestBegin()
	{
		base.OnQuestBegin();

		// Loaded quests skip the search so their saved AreaIndex survives.
		if (Kind == SelectionKind.Auto && !IsLoaded)
		{
			Area target = null;
			int price = int.MaxValue;
			foreach (Area area in AreaManager.instance.Areas)
			{
				if (area.Unlocked)
					continue;

				// Strict comparison keeps the first area found among equal prices.
				if (area.Price >= price)
					continue;

				price = area.Price;
				target = area;
			}

			Target = target;
		}

		Area.OnGlobalUnlocked += CheckUnlocked;
	}

	public override void InitObjectives(bool _forced = false)
	{
		// An existing target is kept unless the call is forced.
		if (Target != null && !_forced)
			return;

		if (Kind == SelectionKind.Auto && !IsLoaded)
		{
			Area target = null;
			int price = int.MaxValue;
			foreach (Area area in AreaManager.instance.Areas)
			{
				// Player level 5 accepts locked areas of Level 4 or lower only.
				if (area.Unlocked || area.Level >= Player.Current.level)
					continue;

				if (area.Price >= price)
					continue;

				price = area.Price;
				target = area;
			}

			Target = target;
		}
	}

	public override bool ShouldAbandon()
	{
		if (Target == null)
			return true;

		return false;
	}

	protected override void OnStart()
	{
		if (CheckComplete())
			Complete();
	}

	protected override void OnEnd()
	{
		Area.OnGlobalUnlocked -= CheckUnlocked;
	}

	private void CheckUnlocked(Area _area, bool _unlocked)
	{
		// Events for other areas, or for re-locking, are ignored.
		if (_area.Index != AreaIndex || !_unlocked)
			return;

		onProgressUpdate.Execute();
		Complete();
	}

	private bool CheckComplete()
	{
		return AreaManager.GetUnlocked(AreaIndex);
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(this, Language.Get("QuestBuyArea")
			+ ": " + (Target != null ? Target.name.CapitalLocalize() : "???"), Language.Get("QuestBuyArea_hint"), Icons.area.GetSprite(), CheckComplete());
	}

	public override void Show()
	{
		if (Target != null)
			ShowObject(Target.gameObject);
	}

	public override JsonObject Serialize()
	{
		JsonObject ret = base.Serialize();

		// Manual mode keeps its configured AreaIndex, so only Auto writes it.
		if (Kind == SelectionKind.Auto)
		{
			ret["i"] = AreaIndex;
		}

		return ret;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);

		if (Kind == SelectionKind.Auto)
			AreaIndex = JSONHelper.Get(_data, "i", -1);
	}
}
