/*
 * Objective on one item in four modes. Collect counts items gained and Spend counts items lost;
 * Store and Bring compare the current inventory count with Item.Count. For Collect and Spend the
 * count builds up from ItemsUpdatedEvent and is saved under "p". Bring also removes the items when
 * the owning quest is claimed. Show guides the player to a producer, a dropped item, clicker
 * groups or spawners; for Spend it guides to a quest target that asks for the item.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using Prime31;
using UnityEngine;

public class QuestLogicCollect : QuestLogic
{
	public new const string Name = "Quests/Collect";
	public new const string Description = "Собрать указанное количество предметов. Разные варианты логики.";

	public enum Kind
	{
		Collect,

		Store,
		Bring,

		Spend
	}

	[Tooltip("Collect - Суммарно получить указанное количество предметов. Не обязательно иметь их на складе.\n" +
	         "Store - Иметь на складе указанное количество предметов.\n" + 
			 "Bring - Набрать указанное количество предметов и отдать их квестодателю." +
			 "Spend - Потратить указанное количество предметов")]
	public Kind QuestKind;
	[Tooltip("Требуемые предметы")]
	public Item Item;

	private int progress;
	/// <summary>
	/// Holds one producer for non-Spend kinds and the item's users for Spend; Show reads
	/// producer[0].
	/// </summary>
	private EntityData[] producer;

	protected override string Autoname()
	{
		return "Collect: " + (Item != null && Item.Data != null ? Item.Data.name : "null");
	}

	protected override void OnQuestBegin()
	{
		base.OnQuestBegin();

		producer = QuestKind != Kind.Spend ? new[] { EntityDatabase.instance.GetProducer(Item.id) } : EntityDatabase.instance.GetUsers(Item.id).ToArray();

		if(QuestKind == Kind.Bring)
			CBQuestManager.OnQuestClaimed += OnClaim;

		Player.Current.Items.ItemsUpdatedEvent += ItemCheck;
	}

	protected override void OnStart()
	{
		if(IsCompleted())
			Complete();
	}

	protected override void OnQuestEnd()
	{
		CBQuestManager.OnQuestClaimed -= OnClaim;

		Player.Current.Items.ItemsUpdatedEvent -= ItemCheck;
	}

	void OnClaim(QuestData _questData, List<Item> _items)
	{
		QuestActions questActions = Root as QuestActions;
		if (questActions != null && _questData == questActions.OwnerQuest)
		{
			// Takes Item.Count units when the owning quest is claimed, then unsubscribes so this
			// happens once.
			Player.Current.Items.RemoveItem(Item.id, (int) Item.Count, null, "questUsed");
			CBQuestManager.OnQuestClaimed -= OnClaim;
		}
	}

	bool IsCompleted()
	{
		return GetProgress() >= Item.Count;
	}

	void ItemCheck(int _pId, int _pCount)
	{
		// Changes to other items, and zero changes, are ignored.
		if (_pId != Item.id || _pCount == 0)
			return;

		// Spend flips the sign so a loss of 3 adds 3 and gains add nothing; Collect adds only
		// gains. Store and Bring also add here, but GetProgress ignores this counter for them.
		if (QuestKind == Kind.Spend)
			_pCount = -_pCount;

		if(_pCount > 0)
			progress += _pCount;

		if (IsCompleted())
			Complete();

		onProgressUpdate.Execute();
	}

	private int GetProgress()
	{
		switch (QuestKind)
		{
			case Kind.Collect:
			case Kind.Spend:
				return progress;
			default:
				// Store and Bring read the live inventory, so losing items lowers their progress.
				return Player.Current.Items.ItemCount(Item.id);
		}
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(this, Language.Get("Quest" + QuestKind)
			+ ": " + Item.name.CapitalLocalize()
			+ " x " + Item.Count, GetItemHint(Item.Data), Item.Data.icon, GetProgress(), (int)Item.Count);
	}

	public override void Show()
	{
		if (QuestKind != Kind.Spend)
		{
			// Without a producer entity, the fallbacks run in order: a matching item lying in the
			// scene, clicker groups (flag true, then false), then a random spawner with a floating
			// hint.
			if (producer[0] != null)
			{
				ShowObject(producer, true);
			}
			else
			{
				foreach (ItemObject itemObject in ItemObject.Items)
				{
					if (itemObject.Item.Data == Item.Data)
					{
						ShowObject(itemObject.gameObject);
						return;
					}
				}

				if (ClickerManager.Instance == null)
					return;

				int[] producerIDs = ClickerManager.Instance.GetProducer(Item.Data.id);
				if (producerIDs.Length == 0)
				{
					Debug.LogWarning("Producers for clicker " + Item.name + " not found!");
					return;
				}

				List<GameObject> group = ClickerManager.Instance.GetGroupEntities(producerIDs, true);
				if (group.Count == 0)
					group = ClickerManager.Instance.GetGroupEntities(producerIDs, false);

				if (group.Count > 0)
				{
					ShowObject(group);
				}
				else
				{
					foreach (int id in producerIDs)
					{
						ClickerArea[] spawners = ClickerManager.Instance.GetSpawner(id);
						if (spawners.Length == 0)
							continue;

						SoaringText.instance.Init(Item.name.CapitalLocalize() + " " + Language.Get("clickerFoundHere"));

						ShowObject(spawners.GetRandom().gameObject);
						return;
					}
				}
			}
		}
		else
		{
			// Asks each QuestManagerBasic subtype on the player for a quest involving the item and
			// shows that quest's target; otherwise it shows a citizen target.
			foreach (Type managerType in ScriptInfo.Get(typeof(QuestManagerBasic)).Subtypes)
			{
				QuestManagerBasic manager = Player.Current.GetComponent(managerType) as QuestManagerBasic;
				if (manager == null)
					continue;

				QuestInfo questInfo = manager.FindQuest(Item.Data);
				if (questInfo != null)
				{
					EntityBase target = manager.GetTarget(questInfo);

					if (target != null)
					{
						ShowObject(target);
						return;
					}
				}
			}

			EntityBase citizen = Player.Current.CitizenQuests.GetTarget();
			if (citizen != null)
			{
				ShowObject(citizen);
				return;
			}
		}
	}

	public override JsonObject Serialize()
	{
		JsonObject ret = base.Serialize();

		switch (QuestKind)
		{
			case Kind.Collect:
			case Kind.Spend:
				// Only Collect and Spend write "p"; Deserialize reads it for every kind,
				// defaulting to 0.
				ret["p"] = progress;
				break;
		}

		return ret;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		progress = JSONHelper.Get(_data, "p", 0);
	}
}
