/*
 * Car delivery quest that adds a name, flags and a number to the base quest. It sums experience
 * and coin rewards across all tasks, and checks whether the player can hand over everything still
 * owed. It saves the name and the special flag alongside the base JSON.
 */
using System.Collections.Generic;

using Prime31;

using Mimenia.SDK;
using Mimenia.SDK.Items;

public class CarQuestInfo : OtherQuestInfo
{
	public string Name { get; set; }
	public bool IsPremade { get; set; }
	public bool IsSpecialQuest { get; set; }
	public int Number { get; set; }

	public CarQuestInfo()
	{
		
	}

	/// <summary>
	/// Takes the same task array, not a copy, along with the state; rewards start empty.
	/// </summary>
	public CarQuestInfo(OtherQuestInfo quest)
	{
		tasks = quest.tasks;
		state = quest.state;
	}

	public int GetExpReward()
	{
		if (tasks == null)
		{
			return 0;
		}

		int expReward = 0;
		int expId = Player.Current.Items.Experience.id;

		foreach (var task in tasks)
		{
			foreach (var item in task.RewardItems)
			{
				if (item.id == expId)
				{
					expReward += (int)item.Count;
				}
			}
		}

		return expReward;
	}

	public int GetCoinReward()
	{
		int coinReward = 0;
		int coinId = Player.Current.Items.Coins.id;

		foreach (var task in tasks)
		{
			foreach (var item in task.RewardItems)
			{
				if (item.id == coinId)
				{
					coinReward += (int) item.Count;
				}
			}
		}

		return coinReward;
	}

	/// <summary>
	/// Done tasks are checked as zero-count items, so only the items of unfinished tasks must be in
	/// stock.
	/// </summary>
	public bool IsReady()
	{
		var itemsForCheck = new List<Item>();
		
		foreach ( var task in tasks)
		{
			if (task == null)
			{
				continue;
			}

			itemsForCheck.Add(task.State == OtherQuestState.done ? new Item(task.Item.id, 0) : task.Item);
		}

		return Player.Current.Items.CanRemoveItems(itemsForCheck);
	}

	public override void Deserialize(JsonObject data)
	{
		base.Deserialize(data);

		if (data == null)
		{
			return;
		}

		Name = data.Get<string>("qname");
		IsSpecialQuest = data.ContainsKey("spec");
	}

	public override JsonObject Serialize()
	{
		var serialized = base.Serialize();

		serialized.Add("qname", Name);
		// Written only when true, because Deserialize treats the key's presence as true.
		if (IsSpecialQuest)
		{
			serialized.Add("spec", IsSpecialQuest);
		}
		this.serialized = serialized;
		return this.serialized;
	}
}
