/*
 * Sets up a quest to earn an amount of one item type, usually a currency, scaled from the player's
 * income. Generate adds up the output of every producer that has a recipe for the item. From that
 * sum it derives the required amount and a click count. The click count sets the cost and scales
 * the bonus reward. While the quest runs, each positive update to that item adds to progress. Only
 * earnings made after the quest starts count, not the current balance.
 */
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Prime31;
using UnityEngine;

[System.Serializable]
public class ObjectiveMoney : Objective
{
	[System.NonSerialized]
	public int Progress;
	[field: System.NonSerialized]
	public int Required { get; private set; }
	[field: System.NonSerialized]
	public int ClickCount { get; private set; }
	[Tooltip("Коэфициент для расчета необходимого количества денег. 1.0 означает ровно столько, сколько игрок получает дохода со всех своих зданий")]
	public float Koef = 1f;

	public void Generate(ItemData _currencyType)
	{
		List<EntityProducer> producers = Player.Current.Entities.GetEntities<EntityProducer>();

		int income = 0;
		int count = 0;
		foreach (EntityProducer producer in producers)
		{
			// Producers with no recipe for the currency add nothing to the income or the click
			// count.
			ItemCraftData recipe = producer.jobs.Settings.GetRecipe(_currencyType);
			if (recipe == null)
				continue;
			income += (int)recipe.Item.Count;
			count++;
		}

		Progress = 0;
		// Rounds the target up to a whole hundred. For example, income 1234 with Koef 1 gives
		// 12.34, which becomes 13, so 1300 is required.
		Required = Mathf.CeilToInt(income * Koef * 1e-2f) * 100;
		ClickCount = Mathf.CeilToInt(count * Koef);
	}

	public override JsonObject Serialize()
	{
		JsonObject dic = base.Serialize();
		dic["p"] = Progress;
		dic["m"] = Required;
		dic["c"] = ClickCount;
		return dic;
	}
	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		Required = _data.Get("m", 0);
		Progress = _data.Get("p", 0);
		ClickCount = _data.Get("c", -1);
		
		// A missing or non-positive click count is rebuilt from all producers, whether or not they
		// have the recipe.
		if(ClickCount <= 0)
			ClickCount = Mathf.CeilToInt(Player.Current.Entities.GetEntities<EntityProducer>().Count * Koef);
	}
}

public class QuestLogicCollectMoney : QuestLogic<ObjectiveMoney>
{
	public const string Name = "Quests/CollectByRecipe";
	public const string Description = "Игрок должен иметь на счету определенное количество предметов чтобы завершить данный квест.";

	public ItemData ItemType;

	[SerializeField]
	protected ItemFloat[] RewardPerClick = new ItemFloat[0];

	protected override void OnGenerate()
	{
		Obj.Generate(ItemType);
	}

	public override bool ShouldAbandon()
	{
		return Obj.ClickCount <= 0;
	}

	protected override void OnStart()
	{
		// If the target is already met, the quest completes and never subscribes. The unsubscribe
		// in OnEnd then does nothing.
		if (CheckComplete())
			return;
		Player.Current.Items.ItemsUpdatedEvent += CheckChanged;
	}

	protected override void OnEnd()
	{
		Player.Current.Items.ItemsUpdatedEvent -= CheckChanged;
	}

	private void CheckChanged(int _pId, int _pCount)
	{
		// Only gains of the chosen item count. Spending doesn't lower progress.
		if (_pId != ItemType.id || _pCount < 0)
			return;
		Obj.Progress += _pCount;
		onProgressUpdate.Execute();
		CheckComplete();
	}

	private bool CheckComplete()
	{
		if (Obj.Progress < Obj.Required)
			return false;
		Complete();
		return true;
	}

	public override int GetCost()
	{
		// Returns -100 when there is no objective or the game isn't playing.
		return Obj == null || !Application.isPlaying ? -100 : Obj.ClickCount;
	}

	public override Item[] GetBonusReward()
	{
		if (Obj == null)
			return null;
		Item[] items = new Item[RewardPerClick.Length];
		// Each per-click reward is multiplied by the click count and rounded.
		for (int i = RewardPerClick.Length - 1; i >= 0; i--)
			items[i] = (RewardPerClick[i] * Obj.ClickCount).Round();
		return items;
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(this,
			Language.Get("QuestMoneyCollect", ItemType.name.CapitalLocalize(), (Obj != null ? Obj.Required : 500).ToString()),
			Language.Get(ItemType.name + "_info"), ItemType.icon, Obj != null ? Obj.Progress : 0, Obj != null ? Obj.Required : 500);
	}

	public override void Show()
	{
		if (OwnerActions == null)
			return;
		// Keeps only producers with a recipe for the item. Those with a drop ready are collected
		// separately so they are shown first.
		List<EntityBase> producers = Player.Current.Entities.GetEntities(typeof (EntityProducer));
		List<EntityBase> done = new List<EntityBase>(producers.Count);
		for (int i = producers.Count - 1; i >= 0; i--)
		{
			EntityProducer producer = (EntityProducer)producers[i];
			if (producer == null || !producer.jobs.Settings.GotRecipe(ItemType))
			{
				producers.RemoveAt(i);
				continue;
			}
			if (producer.jobs.GotDrop())
				done.Add(producer);
		}
		// With no drop ready, the quest shows the matching producers and a message. With no
		// matching producers, it opens the craft shop.
		if (done.Count == 0)
		{
			if (producers.Count > 0)
			{
				ShowObject(producers, false);
				SoaringText.instance.Init(Language.Get("QuestMoneyNoTargets"));
			}
			else
				ShopWindow.Show(EntityCategory.Craft);
		}
		else
			ShowObject(done, false);
	}
}
