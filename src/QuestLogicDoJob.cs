/*
 * Sets up a quest that counts production starts or drop collections, either for one entity type or
 * for a whole category. During generation a target entity type is picked, and a target count is
 * set from how many matching buildings the player owns plus a random extra. The Job setting picks
 * which global job event is subscribed when the quest begins and unsubscribed when it ends. Each
 * matching event raises progress until it reaches the count.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Prime31;
using UnityEngine;
using EntityDataList = QuestLogicDoJob.EntityDataList;

[System.Serializable]
public class QuestLogicDoJob_Objective : Objective
{
	[NonSerialized]
	public int Count;
	[NonSerialized]
	public int Progress;
	/// <summary>
	/// Saved by id under "e" and looked up in the entity database on load. Key "e" falls back to -1
	/// when absent.
	/// </summary>
	[NonSerialized]
	public EntityData EntityType;
	[Tooltip("Минимальное количесто дполнительно требуемых кликов.")]
	public int MinAdd = 1;
	[Tooltip("Максимальное количесто дполнительно требуемых кликов.")]
	public int MaxAdd = 3;
	[Tooltip("Коэффициент, показывающий процент от текущего количества зданий нужного типа с которыми требуется провести действия.Т.е. 1.0 - Это значит, что действие нужно произвести 1.0 * Количество зданий раз.")]
	public float Koef;

	public void Generate(EntityCategory _category)
	{
		List<EntityBase> entities = Player.Current.Entities.GetEntities(_category);
		// Random.Range with ints excludes its upper bound, so MaxAdd+1 makes MaxAdd reachable. For
		// example, 4 houses with Koef 0.5 give 2 plus 1 to 3, so 3 to 5 actions. The result is
		// never below 1.
		Count = Mathf.Max(1, Mathf.CeilToInt(entities.Count*Koef) + UnityEngine.Random.Range(MinAdd, MaxAdd+1));
	}

	public void Generate(EntityData _type)
	{
		// On null, Count keeps its current value. A Count still at 0 makes ShouldAbandon drop the
		// quest.
		if (_type == null)
			return;
		EntityType = _type;
		List<EntityBase> entities = Player.Current.Entities.GetEntities(_type);
		Count = Mathf.Max(1, Mathf.CeilToInt(entities.Count*Koef) + UnityEngine.Random.Range(MinAdd, MaxAdd+1));
	}

	public override JsonObject Serialize()
	{
		JsonObject dic = base.Serialize();
		dic["c"] = Count;
		dic["p"] = Progress;
		if (EntityType != null)
			dic["e"] = EntityType.id;
		return dic;
	}
	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		_data.Get("c", ref Count);
		_data.Get("p", ref Progress);
		EntityType = EntityDatabase.instance[_data.Get("e", -1)];
	}
}

public class QuestLogicDoJob : QuestLogic<QuestLogicDoJob_Objective>
{
	public const string Name = "Quests/DoJob";
	public const string Description = "Запустить производство/ Собрать урожай для категории в целом.";
	public enum JobKind
	{
		[Tooltip("Запустить таймер: загрузить бизнес, посадить пшеницу и т.д.")]
		BeginJob,
		[Tooltip("Собрать произведенные предметы")]
		CollectDrop,
	}

	public enum SelectionKind
	{
		ByCategory,
		ByType,
	}

	[Serializable]
	public class EntityDataList
	{
		public List<EntityData> List = new List<EntityData>();

		public int Count { get { return List.Count; }}

		public EntityData this[int _i] { get { return List[_i]; } set { List[_i] = value; }}
	}

	public SelectionKind QuestKind = SelectionKind.ByType;

	[Tooltip("Категория, здания которого типа будут учитываться.")]
	[ConditionVisible("QuestKind", "ByCategory")]
	public EntityCategory Category = EntityCategory.House;
	[Tooltip("Сущность, выбираемая из списка случайных образом.")]
	[ConditionVisible("QuestKind", "ByType")]
	public EntityDataList Entities = new EntityDataList();
	[Tooltip("BeginJob - Запустить таймер: загрузить бизнес, посадить пшеницу и т.д.CollectDrop - Собрать произведенные предметы.")]
	public JobKind Job = JobKind.CollectDrop;
	[Tooltip("Награда за каждое дейсвие, увеличивающее счетчик.")]
	public ItemFloat[] RewardPerAction = new ItemFloat[0];

	public override Item[] GetBonusReward()
	{
		return ItemHelper.Convert(RewardPerAction, Obj.Count);
	}

	protected override void OnGenerate()
	{
		switch (QuestKind)
		{
			case SelectionKind.ByCategory:
				Obj.Generate(Category);
				break;
			case SelectionKind.ByType:
				List<EntityData> entities = new List<EntityData>(Entities.Count);
				// Skips an entity only when it is above the player's level and the player owns
				// none. An owned building stays eligible whatever its level. Walking backwards
				// reverses the order, which doesn't matter for a random pick.
				for (int i = Entities.Count - 1; i >= 0; i--)
				{
					if (Player.Current.level < Entities[i].GetMinLevel() && Player.Current.Entities.GetEntity(Entities[i]) == null)
						continue;
					entities.Add(Entities[i]);
				}
				Obj.Generate(entities.GetRandom());
				break;
		}
	}

	protected override void OnQuestBegin()
	{
		base.OnQuestBegin();
		// OnEnd unsubscribes according to Job, so Job must stay the same while the quest runs.
		switch (Job)
		{
			case JobKind.BeginJob:
				ComponentJobQueueData.OnGlobalProduceEnqueue += OnBeginJob;
				break;
			case JobKind.CollectDrop:
				ComponentJobQueueData.OnGlobalDropsClaimed += OnCollectDrop;
				break;
		}
	}

	public override bool ShouldAbandon()
	{
		return Obj.Count <= 0;
	}

	protected override void OnStart()
	{
		if (Obj.Progress >= Obj.Count)
			Complete();
	}

	protected override void OnEnd()
	{
		switch (Job)
		{
			case JobKind.BeginJob:
				ComponentJobQueueData.OnGlobalProduceEnqueue -= OnBeginJob;
				break;
			case JobKind.CollectDrop:
				ComponentJobQueueData.OnGlobalDropsClaimed -= OnCollectDrop;
				break;
		}
	}

	private void OnCollectDrop(ComponentJobQueueData _componentJobQueueData)
	{
		AddProgress(_componentJobQueueData.Entity.EntityData);
	}

	private void OnBeginJob(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
	{
		AddProgress(_componentJobQueueData.Entity.EntityData);
	}

	private void AddProgress(EntityData _data)
	{
		if (_data == null)
			return;
		switch (QuestKind)
		{
			case SelectionKind.ByType:
				// In type mode, only the chosen entity type counts. In category mode, any entity
				// of the category counts.
				if (_data != Obj.EntityType)
					return;
				break;
			case SelectionKind.ByCategory:
				if (_data.Category != Category)
					return;
				break;
		}
		Obj.Progress++;
		onProgressUpdate.Execute();
		if (Obj.Progress >= Obj.Count)
			Complete();
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		switch (QuestKind)
		{
			case SelectionKind.ByType:
				// Uses a localized pattern named after the job kind. A missing entity type shows
				// "null" in the text and gives no icon.
				return new QuestActions.Objective(
					this,
					string.Format(Language.Get("QuestDoJob_" + Job),
						(Obj.EntityType != null ? Obj.EntityType.name.CapitalLocalize() : "null")),
					Language.Get((Obj.EntityType != null ? Obj.EntityType.name + "_hint" : "null")), Obj.EntityType != null ? Obj.EntityType.icon : null, Obj.Progress,
					Obj.Count);
			case SelectionKind.ByCategory:
				// The icon comes from the first catalogue entry of the category, not from a
				// building the player owns.
				EntityData first = (EntityData)EntityDatabase.instance.GetByCategory(Category).First();
				return new QuestActions.Objective(
					this,
					string.Format(Language.Get("QuestDoJob_" + Job),
						Category.ToString().CapitalLocalize()),
					Language.Get(Category + "_hint"), first != null ? first.icon : null, Obj.Progress,
					Obj.Count);
			default:
				return null;
		}
	}

	public override void Show()
	{
		switch (QuestKind)
		{
			// If the player owns matching buildings they are shown; if not, the shop opens at that
			// type or category.
			case SelectionKind.ByType:
				List<EntityBase> found = Player.Current.Entities.GetEntities(Obj.EntityType);
				if (found.Count > 0)
					ShowObject(found, true);
				else
					ShopWindow.Show(Obj.EntityType);
				break;
			case SelectionKind.ByCategory:
				found = Player.Current.Entities.GetEntities(Category);
				if (found.Count > 0)
					ShowObject(found, true);
				else
					ShopWindow.Show(Category);
				break;
		}
	}
}
