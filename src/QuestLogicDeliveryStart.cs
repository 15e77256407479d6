/*
 * Completes a quest after QuestCount car delivery quests are done. The count of finished quests is
 * saved under "count" so it survives reloads.
 */
using Mimenia.SDK;
using Prime31;
using UnityEngine;

public class QuestLogicDeliveryStart : QuestLogic
{
	public const string Name = "Quests/DeliveryQuests";

	public int QuestCount;

	private int doneQuestsCount = 0;

	protected override void OnQuestBegin()
	{
		// Unsubscribed in OnQuestEnd, not OnEnd.
		CBQuestManager.OnCarQuestDone += OnCarQuestDone;
	}

	protected override void OnStart()
	{
		// Also completes at once when QuestCount is 0 or below.
		if(doneQuestsCount >= QuestCount)
			Complete();
	}

	protected override void OnQuestEnd()
	{
		CBQuestManager.OnCarQuestDone -= OnCarQuestDone;
	}

	private void OnCarQuestDone()
	{
		doneQuestsCount++;
		onProgressUpdate.Execute();
		if(doneQuestsCount >= QuestCount)
			Complete();
	}
	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(this, "DeliverQuest".Localize(), doneQuestsCount >= QuestCount);
	}

	public override void Show()
	{
		ShowObject(Player.Current.Entities.GetEntity("DeliveryStation"), false);
	}

	public override JsonObject Serialize()
	{
		JsonObject dic = base.Serialize();
		dic["count"] = doneQuestsCount;
		return dic;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		_data.Get("count", ref doneQuestsCount);
	}
}
