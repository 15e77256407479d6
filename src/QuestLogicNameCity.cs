/*
 * Completes once the city billboard no longer shows the default name. It checks immediately on
 * start and otherwise waits for the static name-change event, which OnEnd unsubscribes. Show
 * focuses the camera on the "Billboard" entity.
 */
using UnityEngine;
using Mimenia.SDK;

public class QuestLogicNameCity : QuestLogic
{
	public const string Name = "Quests/NameCity";
	public const string Description = "Требуется переименовать город для засчитывания задания";

	protected override void OnStart()
	{
		if(IsConditionsComplete())
		{
			Complete();
			return;
		}
		CityBillboard.OnNameChanged += CheckNameChanged;
	}

	protected override void OnEnd()
	{
		CityBillboard.OnNameChanged -= CheckNameChanged;
	}

	bool IsConditionsComplete()
	{
		return !CityBillboard.IsDefaultName;
	}

	void CheckNameChanged(string _s)
	{
		onProgressUpdate.Execute();

		if(IsConditionsComplete())
			Complete();
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		// The objective reports a done flag instead of a numeric progress count.
		return new QuestActions.Objective(this,	"QuestNameCity".Localize(), IsConditionsComplete());
	}

	public override void Show()
	{
		ShowObject(Mimenia.SDK.Player.Current.Entities.GetEntity("Billboard"), true);
	}
}
