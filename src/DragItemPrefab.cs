using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// An item cell that can be dragged out of its window onto the map. Dragging raises
/// UIEventManager.onReciepeDragStart with the item's id and onReciepeDragEnd on release, when the
/// cell goes back to its place.
/// </summary>
public class DragItemPrefab : ItemPrefab, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public int ItemId { get; private set; }

	private Vector3 startPosition;
	private Item need;

	public override void Init(int id, string count)
	{
		base.Init(id, count);
		ItemId = id;
	}

	/// <summary>
	/// A task item the customer wants; the customer's prefab is not shown on the cell.
	/// </summary>
	public void Init(Item _item, GameObject _customerPrefab)
	{
		base.Init(_item);
		ItemId = _item.id;
	}

	/// <summary>
	/// A task item: shows stock against need and reports what the task items of its list need so far.
	/// </summary>
	public DragItemPrefab Init(Item _item, Action<List<Item>> _onNeeds)
	{
		base.Init(_item);
		ItemId = _item.id;
		need = _item;
		if (_onNeeds != null)
		{
			var needs = new List<Item>();
			foreach (DragItemPrefab cell in transform.parent.GetComponentsInChildren<DragItemPrefab>())
				needs.Add(cell.need);
			_onNeeds(needs);
		}
		return this;
	}

	/// <summary>
	/// A tool or ingredient of a feed window, with the player's stock when asked.
	/// </summary>
	public void InitGarbage(Sprite _icon, EntityCategory _category, int _count, bool _showCount, int _id)
	{
		image.sprite = _icon;
		countText.text = _count.ToString();
		countText.gameObject.SetActive(_showCount);
		ItemId = _id;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		startPosition = transform.position;
		if (UIEventManager.onReciepeDragStart != null)
			UIEventManager.onReciepeDragStart(ItemId);
	}

	public void OnDrag(PointerEventData eventData)
	{
		transform.position = eventData.position;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		transform.position = startPosition;
		if (UIEventManager.onReciepeDragEnd != null)
			UIEventManager.onReciepeDragEnd();
	}
}
