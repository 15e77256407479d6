/*
 * Quest made of several item tasks, with a state and a list of reward bundles collected as tasks
 * finish. Each task points back to this object through its Quest field, so finishing or loading a
 * task goes through here and adds to the rewards. Serialize and Deserialize turn the quest, its
 * tasks and its rewards into a JSON object and back, and each keeps the last object in serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mimenia.SDK;
using Mimenia.SDK.Items;

using Prime31;

using UnityEngine;


[Serializable]
public class OtherQuestInfo
{
	public OtherQuestState state;

	public OtherQuestTask[] tasks = new OtherQuestTask[0];
	public List<Item[]> rewards = new List<Item[]>();

	protected JsonObject serialized;
	protected bool changed;

	public OtherQuestInfo(OtherQuestTask[] tasks)
	{
		this.tasks = tasks;
		state = OtherQuestState.active;
	}

	public OtherQuestInfo()
	{
	}

	/// <summary>
	/// Finishes every task that is not yet done and adds each one's reward array, skipping done
	/// tasks so their rewards are not added twice. Returns the whole list, including rewards added
	/// earlier.
	/// </summary>
	public List<Item[]> SetDone()
	{
		foreach (var task in tasks)
		{
			if (task.State != OtherQuestState.done)
			{
				rewards.Add(task.SetQuestTaskDone());
			}
		}

		state = OtherQuestState.done;
		return rewards;
	}

	/// <summary>
	/// Marks the quest done only when every task is done, so an empty task array also counts as
	/// done.
	/// </summary>
	public bool CheckTasksDone()
	{
		foreach (var task in tasks)
		{
			if (task.State != OtherQuestState.done)
			{
				return false;
			}
		}
		state = OtherQuestState.done;
		return true;
	}

	/// <summary>
	/// Adds whatever SetQuestTaskDone returns, which is null for a task already done, so the list
	/// can hold null entries; Serialize skips these.
	/// </summary>
	public void SetTaskDone(OtherQuestTask pTask)
	{
		
		rewards.Add(pTask.SetQuestTaskDone());
	}

	public void SetTaskLoad(OtherQuestTask pTask)
	{
		if (pTask.State == OtherQuestState.active)
		{
			pTask.SetQuestTaskSBLoad();
		}
	}

	public List<Item> NeededItemQuest()
	{
		List<Item> neededItems = new List<Item>();
		foreach (var task in tasks)
		{
			if (task.State != OtherQuestState.done)
			{
				neededItems.Add(task.Item);
			}
		}

		return neededItems;
	}

	public virtual void Deserialize(JsonObject data)
	{
		if (data == null)
		{
			return;
		}

		serialized = data;

		var jsonTasks = data.Get<JsonArray>("tasks");
		if (jsonTasks != null)
		{
			int j = jsonTasks.Count;
			tasks = new OtherQuestTask[j];
			for (--j; j >= 0; --j)
			{
				var s = (JsonObject) jsonTasks[j];
				tasks[j] = new OtherQuestTask(this);
				tasks[j].Deserialize(s);
			}
		}

		// Each "rew" entry is either an array of reward objects or a single reward object, and
		// both become an Item array. Entries are appended from last to first, so the list ends up
		// in reverse file order.
		var jsonRews = data.Get<JsonArray>("rew");
		if (jsonRews != null)
		{
			rewards = new List<Item[]>();
			for (var k = jsonRews.Count - 1; k >= 0; --k)
			{
				if (jsonRews[k] is JsonArray)
				{
					var rews = (JsonArray) jsonRews[k];
					Item[] tempRews = new Item[rews.Count];
					for (int z = rews.Count - 1; z >= 0; --z)
					{
						JsonObject s = (JsonObject) rews[z];
						int id = s.Get<int>("iR");
						int c = s.Get<int>("cR");
						tempRews[z] = new Item(id, c);
					}

					rewards.Add(tempRews);
				}
				else
				{
					Item[] r = new Item[1];
					var s = (JsonObject)jsonRews[k];
					int id = s.Get<int>("iR");
					int c = s.Get<int>("cR");
					r[0] = new Item(id, c);
					rewards.Add(r);
				}

			}
		}

		state = (data.ContainsKey("done") ? OtherQuestState.done : OtherQuestState.active);
	}

	public virtual JsonObject Serialize()
	{
		var serialized = new JsonObject();
		JsonArray jsonArray;

		if (tasks != null)
		{
			jsonArray = new JsonArray();

			foreach (var task in tasks)
			{
				if (task != null)
				{
					jsonArray.Add(task.Serialize());
				}
			}

			serialized.Add("tasks", jsonArray);
			// The state is written as a key whose value is always "active"; Deserialize only
			// checks whether a "done" key exists.
			serialized.Add((state == OtherQuestState.done ? "done" : "active"), "active");
		}
		else
		{
			Debug.LogError("tasks is null in quest");
		}

		if (rewards != null)
		{
			jsonArray = new JsonArray();
			foreach (var rew in rewards)
			{
				if ( rew == null)
					continue;

				JsonArray jsonRewards = new JsonArray();
				foreach (var reward in rew)
				{
					if (reward == null)
					{
						continue;
					}

					JsonObject jsonReward = new JsonObject();
					jsonReward.Add("iR", reward.id);
					jsonReward.Add("cR", (int) reward.Count);
					jsonRewards.Add(jsonReward);
				}

				jsonArray.Add(jsonRewards);
			}

			serialized.Add("rew", jsonArray);
		}
		else
		{
			Debug.LogError("reward is null in quest");
		}

		this.serialized = serialized;
		return this.serialized;
	}

	public OtherQuestInfo Clone()
	{
		return MemberwiseClone() as OtherQuestInfo;
	}
}
