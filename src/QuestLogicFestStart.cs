/*
 * Completes a quest once a festival has started. It counts as started when the start event fires
 * or when a festival multiplier above 1 is already active. A saved flag, stored under "p", keeps
 * that result across reloads.
 */
using Mimenia.SDK;
using Prime31;

public class QuestLogicFestStart : QuestLogic
{
	public const string Name = "Quests/FestivalStart";

	private bool WasStarted;

	protected override void OnQuestBegin()
	{
		CBQuestManager.OnFestivalStart += OnFestStart;
	}

	protected override void OnStart()
	{
		// Once the flag is set it stays true, even after the multiplier drops back.
		WasStarted = WasStarted || CBQuestManager.currentFestivalMultiplier > 1f;
		if(WasStarted)
			Complete();
	}

	private void OnFestStart()
	{
		WasStarted = true;
		onProgressUpdate.Execute();
		Complete();
	}

	protected override void OnEnd()
	{
		CBQuestManager.OnFestivalStart -= OnFestStart;
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(this, "QuestFestStart".Localize(), WasStarted || CBQuestManager.currentFestivalMultiplier > 1f);
	}

	public override void Show()
	{
		ShowObject(Player.Current.Entities.GetEntity("Festival"), false);
	}

	public override JsonObject Serialize()
	{
		JsonObject dic = base.Serialize();
		dic["p"] = WasStarted;
		return dic;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		_data.Get("p", ref WasStarted);
	}
}
