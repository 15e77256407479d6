using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The production window of a farm or factory: the recipes open at the player's level are dragged onto
/// producers of the same kind. An idle producer starts the recipe; a busy one queues it while a slot is free.
/// The task panel shows the queue of the tapped producer and sells its next slot.
/// </summary>
public class UIProductionInterface : UIFeedBase
{
	[SerializeField]
	private TaskPanel taskPanel;

	protected override void SetTargets(EntityBase _entity)
	{
		var list = Player.Current.Entities.GetEntities(_entity.EntityData);
		list.Remove(_entity);
		list.Insert(0, _entity);
		targets = list.ToArray();
	}

	protected override void SetUIInfo(ref FeedUIResult _info)
	{
		var jobs = target.GetData<ComponentJobQueueData>();
		_info.Receipes = jobs.Settings.RecipeList.FindAll(_recipe => _recipe.Level <= Player.Current.level);
		ShowQueue();
		ShowPanel();
	}

	protected override void InitReciept(List<ItemCraftData> _reciept)
	{
		var positions = GetPosition(_reciept.Count > 1 ? ItemCount.Two : ItemCount.One);
		for (var i = 0; i < _reciept.Count; i++)
		{
			var item = RecieptItems.getElement(i, true, true).GetComponent<DragItemPrefab>();
			item.Init(_reciept[i].Item.id, _reciept[i].Item.Count.ToString());
			if (i < positions.Length)
				item.transform.localPosition = positions[i];
		}
		Extensions.Execute(UIEventManager.OnProducerDragStart, target);
	}

	protected override bool DragHandle(GameObject _mouseObject, int _reciepeId)
	{
		foreach (var entity in targets)
		{
			var producer = entity as EntityProducer;
			if (producer == null || IsInCollectedItem(entity) || entity.ViewObject == null || entity.ViewGameObject != _mouseObject)
				continue;
			var recipe = producer.jobs.Settings.RecipeList.Find(_recipe => _recipe.Item.id == _reciepeId);
			if (recipe == null || !producer.IsIdle() && (!producer.IsWorking() || producer.jobs.GetJobs().Count > producer.jobs.GetQueueSlots()))
				return false;
			HidePanelAndItems();
			AddInCollectedItem(entity);
			if (producer.IsIdle())
				producer.StartJob(recipe);
			else if (Player.Current.Items.RemoveItems(recipe.Components))
				producer.jobs.AddJob(recipe);
			else
			{
				Payment.Pay(recipe.Components, () => producer.jobs.AddJob(recipe), null, null, "Job ");
				Close();
				return true;
			}
		}
		return false;
	}

	private void ShowQueue()
	{
		var jobs = target.GetData<ComponentJobQueueData>();
		taskPanel.Init(jobs);
		foreach (var slot in taskPanel.GetComponentsInChildren<TaskItem>())
			if (!slot.open)
				slot.GetComponentInChildren<Button>().onClick.AddListener(() =>
				{
					if (jobs.SlotPurchase())
						ShowQueue();
					else
						UIBank.ShowGem("SlotPurchase");
				});
	}
}
