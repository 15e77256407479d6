/*
 * Objective that counts the player's entities of one EntityData or one category and completes when
 * the count reaches Count. At quest begin a negative Count becomes a target relative to what
 * exists, and builder confirm and built events start rechecking progress until the owner ends.
 * Count is saved under "c", so the converted absolute target is what persists.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Prime31;
using UnityEngine;

public class QuestLogicBuild : QuestLogic
{
	public new const string Name = "Quests/Build";
	public new const string Description = "Построить указанное количество зданий.";

	public enum Kind
	{
		ByKind,
		ByCategory
	}

	[Tooltip("Требуемое количество сущностей. Если ввести отрицательное число, то заданием будет построить ЕЩЁ указанное число сущностей. Т.е. -1 - это построить 1 новое здание.")]
	public int Count = 1;

	[Tooltip("Тип выбора")]
	public Kind SelectionType;

	public EntityData Data;
	public EntityCategory Category;

	[Tooltip("Вкючать ли незавершенные строения в расчет")]
	public bool IncludeIncomplete;

	protected override string Autoname()
	{
		return "Build: " + GetObjectiveName();
	}

	protected override void OnQuestBegin()
	{
		base.OnQuestBegin();

		// Turns a relative goal into an absolute one: 2 existing and Count -1 gives 2 - (-1) = 3.
		if (Count < 0)
			Count = GetProgress() - Count;

		EntityBuilder.OnGlobalConfirm += CheckComplete;
		EntityBuilder.OnGlobalBuilt += CheckComplete;
	}

	protected override void OnStart()
	{
		// Completes at once when the target is already met.
		if (GetProgress() >= Count)
			Complete();
	}

	protected override void OnOwnerEnd()
	{
		EntityBuilder.OnGlobalConfirm -= CheckComplete;
		EntityBuilder.OnGlobalBuilt -= CheckComplete;
	}

	/// <summary>
	/// Both overloads reduce event arguments to an EntityData: the entity's own data, or the
	/// builder's Entity.
	/// </summary>
	private void CheckComplete(EntityBase _entityBase, bool _b)
	{
		CheckComplete(_entityBase.EntityData);
	}

	private void CheckComplete(EntityBuilder _entityBuilder, bool _b)
	{
		CheckComplete(_entityBuilder.Entity);
	}

	private void CheckComplete(EntityData _data)
	{
		// Passes only for a category match in ByCategory mode or an exact data match in ByKind
		// mode.
		if ((SelectionType != Kind.ByCategory || _data.Category != Category) && (SelectionType != Kind.ByKind || _data != Data))
			return;

		if (GetProgress() >= Count)
			Complete();

		// The progress update fires even after Complete.
		onProgressUpdate.Execute();
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		// Icon comes from category settings, from Data, or is null when Data is missing.
		return new QuestActions.Objective(this, Language.Get("QuestBuild")
			+ ": " + GetObjectiveName().CapitalLocalize()
			+ " x " + Count,
			Language.Get(GetObjectiveName() + "_info"), SelectionType == Kind.ByCategory ? EntityDatabase.instance.GetSettings(Category).Icon : (Data != null ? Data.icon : null), GetProgress(), Count);
	}

	/// <summary>
	/// Points the camera at the nearest matching builder, or opens the shop when there is none.
	/// </summary>
	public override void Show()
	{
		if (SelectionType == Kind.ByKind)
		{
			List<EntityBuilder> buildings = Player.Current.Entities.GetEntities<EntityBuilder>(Data);
			if (buildings.Count == 0)
				ShopWindow.Show(Data);
			else
				ShowObject(GameCamera.instance.FindNearest(buildings));
		}
		else
		{
			List<EntityBuilder> buildings = Player.Current.Entities.GetEntities<EntityBuilder>(Category);
			if(buildings.Count == 0)
				ShopWindow.Show(Category);
			else
				ShowObject(GameCamera.instance.FindNearest(buildings));
		}
	}

	public virtual int GetProgress()
	{
		List<EntityBase> ret;
		if (SelectionType == Kind.ByKind)
			ret = Player.Current.Entities.GetEntities(Data);
		else
			ret = Player.Current.Entities.GetEntities(Category);

		// Entities still represented by an EntityBuilder are dropped unless IncludeIncomplete is
		// set.
		if (!IncludeIncomplete)
			ret.RemoveAll(t => t is EntityBuilder);

		return ret.Count;
	}

	private string GetObjectiveName()
	{
		// Yields "null" when Data is missing, which then feeds the label and the "_info" language
		// key.
		return SelectionType == Kind.ByCategory ? Category.ToString() : (Data != null ? Data.name : "null");
	}

	public override JsonObject Serialize()
	{
		JsonObject ret = base.Serialize();

		ret["c"] = Count;

		return ret;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		JSONHelper.Get(_data, "c", ref Count);
	}
}
