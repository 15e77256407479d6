/*
 * Picks one objective for a quest from the serialized Objectives list by level: the fixed level of
 * a QuestActions root when positive, else the current player's level. The chosen entry is the
 * list's own instance, not a copy. On begin, a found objective either abandons the quest or starts
 * it; with none, the logic waits for a level-up, clears the objective and begins again. The
 * objective is saved under "obj" and, on load, regenerated before its saved state is applied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;
using Mimenia.SDK;
using Mimenia.SDK.Quests;

public abstract class QuestLogic<TObj> : QuestLogic where TObj: Objective, new()
{
	[SerializeField]
	private bool singleObjective = false;

	[SerializeField]
	protected List<TObj> Objectives = new List<TObj>();

	private TObj obj = null;


	protected QuestLogic()
	{
	}

	private TObj GenerateQuest(Int32 _level)
	{
		if (this.Objectives == null || (this.Objectives.Count == 0))
		{
			Debug.LogError("Quests Branch/Linear does not have any objectives!");
			return null;
		}

		// Scanning from the end, entries at levels 1, 5 and 10 with level 7 give the level-5
		// entry; level 0 gives null.
		for (Int32 index = this.Objectives.Count - 1; index >= 0; --index)
		{
			if (this.Objectives[index].Level <= _level)
			{
				return this.Objectives[index];
			}
		}
		return null;
	}


	protected TObj Obj
	{
		get { return this.obj; }
	}

	public override void InitObjectives(bool _forced = false)
	{
		if (obj == null || _forced)
		{
			GenerateQuest();

			if (obj != null)
			{
				obj.OnGenerate();
				OnGenerate();
			}
		}
	}
	
	private void GenerateQuest()
	{
		var questActions = Root as QuestActions;
		this.obj = this.GenerateQuest(questActions != null && questActions.LevelFixed > 0 ? questActions.LevelFixed : Mimenia.SDK.Player.Current.level);
	}

	protected virtual void OnGenerate()
	{
	}

	protected sealed override void OnBegin()
	{
		this.InitObjectives();

		this.AddPause();
		if (obj != null)
		{
			if (this.ShouldAbandon())
			{
				this.Abandon();
				return;
			}
			this.OnStart();
		}
		else
		{
			Player.OnLevelUp += OnLvlUP;
		}
	}

	protected override void OnQuestBegin()
	{
		InitObjectives();
	}

	private void OnLvlUP(Mimenia.SDK.Player _player)
	{
		Player.OnLevelUp -= OnLvlUP;

		obj = null;
		this.OnBegin();
	}

	public override JsonObject Serialize()
	{
		var json = base.Serialize();
		var objJson = obj == null ? null : obj.Serialize();
		if (objJson != null)
		{
			json["obj"] = objJson;
		}

		return json;
	}

	public override void Deserialize(JsonObject _data)
	{
		GenerateQuest();
		base.Deserialize(_data);

		var data = _data.Get<JsonObject>("obj", null);
		if (data != null && this.obj == null)
		{
			this.obj = new TObj();
		}
		if (this.obj != null)
		{
			this.obj.Deserialize(data);
		}
	}
}
