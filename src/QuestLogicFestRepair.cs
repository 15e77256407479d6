/*
 * Completes a quest once the festival is repaired, either from the repair event or because the
 * repair had already happened when the quest started.
 */
using Mimenia.SDK;
using Prime31;

public class QuestLogicFestRepair : QuestLogic
{
	public const string Name = "Quests/FestivalRepair";
	
	protected override void OnQuestBegin()
	{
		base.OnQuestBegin();
		// Unsubscribed in OnEnd.
		CBQuestManager.OnFestivalRepaired += OnRepair;
	}

	protected override void OnStart()
	{
		if(Player.Current.Quests.FestivalIsRepaired)
			Complete();
	}

	private void OnRepair()
	{
		onProgressUpdate.Execute();
		Complete();
	}

	protected override void OnEnd()
	{
		CBQuestManager.OnFestivalRepaired -= OnRepair;
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(this, "QuestFestRepair".Localize(), Player.Current.Quests.FestivalIsRepaired);
	}

	public override void Show()
	{
		ShowObject(Player.Current.Entities.GetEntity("Festival"), false);
	}
}
