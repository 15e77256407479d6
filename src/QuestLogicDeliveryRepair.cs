/*
 * Completes a quest once the delivery station is repaired, either from the repair event or because
 * the repair had already happened when the quest started.
 */
using Mimenia.SDK;
using Prime31;

public class QuestLogicDeliveryRepair : QuestLogic
{
	public const string Name = "Quests/DeliverRepair";
	
	protected override void OnQuestBegin()
	{
		base.OnQuestBegin();
		// Unsubscribed in OnEnd.
		CBQuestManager.OnDeliveryRepaired += OnRepair;
	}

	protected override void OnStart()
	{
		if(Player.Current.Quests.DeliveryRepaired)
			Complete();
	}

	private void OnRepair()
	{
		onProgressUpdate.Execute();
		Complete();
	}

	protected override void OnEnd()
	{
		CBQuestManager.OnDeliveryRepaired -= OnRepair;
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(this, "QuestDeliverRepair".Localize(), Player.Current.Quests.DeliveryRepaired);
	}

	public override void Show()
	{
		ShowObject(Player.Current.Entities.GetEntity("DeliveryStation"), false);
	}
}
