/*
 * One delivery task: an item with its needed count, the reward items it pays, and a state of
 * active, sbLoad or done. Its owning quest calls the internal setters. It saves to a flat JSON
 * object with numbered reward keys.
 */
using System;

using Prime31;

using Mimenia.SDK;
using Mimenia.SDK.Items;

using UnityEngine;

using Object = UnityEngine.Object;
[Serializable]
public class OtherQuestTask
{
	public Item Item { get;  private set; }
	public Item[] RewardItems { get; private set; }
	public OtherQuestState State { get; private set; }

	[NonSerialized]
	public OtherQuestInfo Quest;

	public OtherQuestTask(OtherQuestInfo quest)
	{
		Quest = quest;
	}

	public OtherQuestTask(OtherQuestInfo quest, Item item, Item[] rewards)
	{
		Quest = quest;
		Item = item;
		RewardItems = rewards;
		State = OtherQuestState.active;
	}

	/// <summary>
	/// Returns the rewards only on the first call and null on later calls, so the rewards are paid
	/// once.
	/// </summary>
	protected internal Item[] SetQuestTaskDone()
	{
		if (State == OtherQuestState.done)
		{
			return null;
		}

		State = OtherQuestState.done;
		return RewardItems;
	}

	internal void SetQuestTaskSBLoad()
	{
		State = OtherQuestState.sbLoad;
	}

	public virtual void Deserialize(JsonObject data)
	{
		if (data == null)
		{
			return;
		}

		int id, c;
		id = data.Get<int>("i");
		c = data.Get<int>("c");
		Item = new Item(id, c);
		// Rewards sit under numbered keys: with rewCount 2 they are iR0/cR0 and iR1/cR1.
		RewardItems = new Item[data.Get<int>("rewCount")];
		for (int k = 0; k < RewardItems.Length; k++)
		{
			id = data.Get<int>("iR" + k);
			c = data.Get<int>("cR" + k);
			RewardItems[k] = new Item(id, c);
		}
		
		// done wins over sbLoad when both keys are present, and neither key means active.
		this.State = data.ContainsKey("done") ? OtherQuestState.done: (data.ContainsKey("sbLoad") ? OtherQuestState.sbLoad : OtherQuestState.active);
	}

	public virtual JsonObject Serialize()
	{
		var serialized = new JsonObject();

		if (Item != null)
		{
			serialized.Add("i", Item.id);
			serialized.Add("c", (int) Item.Count);
		}
		else
		{
			Debug.LogError("item is null in OtherQuestTask");
		}

		if (RewardItems != null)
		{
			serialized.Add("rewCount", RewardItems.Length);
			int k = 0;
			foreach (var reward in RewardItems)
			{
				if (reward == null)
				{
					// A null reward is saved as id 0 with count 0, so the numbered keys stay in
					// line with rewCount.
					serialized.Add("iR" + k, 0);
					serialized.Add("cR" + k, 0);
					Debug.LogError("Reward item is null in OtherQuestTask");
				}
				else
				{
					serialized.Add("iR" + k, reward.id);
					serialized.Add("cR" + k, (int) reward.Count);
				}
				k++;
			}
		}
		else
		{
			serialized.Add("iR", 0);
			serialized.Add("cR", 0);
			Debug.LogError("Reward is null in OtherQuestTask");
		}

		serialized.Add((State == OtherQuestState.done ? "done" : (State == OtherQuestState.sbLoad ? "sbLoad" : "active")), "active");

		return serialized;
	}
}
