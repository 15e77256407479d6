using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using UnityEngine;

/// <summary>
/// A window whose recipe cells are dragged onto entities on the map. Init sets the tapped entity
/// and the entities the drag may reach (SetTargets), asks the subclass what to show (SetUIInfo) and
/// lays out the recipes (InitReciept). While a recipe is dragged, the map object under the pointer
/// goes to DragHandle every frame; when the drag ends the window closes if anything was collected,
/// else its panel comes back.
/// </summary>
public abstract class UIFeedBase : WindowBase
{
	public enum ItemCount
	{
		One,
		Two
	}

	private static readonly Vector3[] onePosition = { Vector3.zero };
	private static readonly Vector3[] twoPositions = { new Vector3(-60f, 0f, 0f), new Vector3(60f, 0f, 0f) };

	[SerializeField]
	protected GroupLayoutPool RecieptItems;

	[SerializeField]
	private GameObject panel;

	protected EntityBase target;

	protected EntityBase[] targets { get; set; }

	private readonly List<EntityBase> collected = new List<EntityBase>();
	private int draggedReciepe;

	protected abstract bool DragHandle(GameObject _mouseObject, int _reciepeId);

	protected abstract void InitReciept(List<ItemCraftData> _reciept);

	protected abstract void SetTargets(EntityBase _entity);

	protected abstract void SetUIInfo(ref FeedUIResult _info);

	public void Init(EntityBase _entity)
	{
		target = _entity;
		collected.Clear();
		RecieptItems.Clear();
		SetTargets(_entity);
		var info = new FeedUIResult();
		SetUIInfo(ref info);
		if (info.Receipes != null)
			InitReciept(info.Receipes);
	}

	public override void OnOpen()
	{
		UIEventManager.onReciepeDragStart += OnReciepeDragStart;
		UIEventManager.onReciepeDragEnd += OnReciepeDragEnd;
	}

	public override void OnClose()
	{
		UIEventManager.onReciepeDragStart -= OnReciepeDragStart;
		UIEventManager.onReciepeDragEnd -= OnReciepeDragEnd;
		StopAllCoroutines();
	}

	private void OnReciepeDragStart(int _reciepeId)
	{
		draggedReciepe = _reciepeId;
		StopAllCoroutines();
		StartCoroutine(Dragging());
	}

	private IEnumerator Dragging()
	{
		while (!HandlePointer())
			yield return null;
	}

	/// <summary>
	/// Gives the map object under the pointer to DragHandle; true once the drag is done with.
	/// </summary>
	private bool HandlePointer()
	{
		var mouseObject = GameCamera.instance.GetScreenPointObject();
		return mouseObject != null && DragHandle(mouseObject, draggedReciepe);
	}

	private void OnReciepeDragEnd()
	{
		StopAllCoroutines();
		if (!IsOpened || HandlePointer() || !IsOpened)
			return;
		if (collected.Count > 0)
			Close();
		else
			ShowPanel();
	}

	protected void AddInCollectedItem(EntityBase _entity)
	{
		collected.Add(_entity);
	}

	protected bool IsInCollectedItem(EntityBase _entity)
	{
		return collected.Contains(_entity);
	}

	/// <summary>
	/// Local positions of the recipe cells for one or two recipes.
	/// </summary>
	protected Vector3[] GetPosition(ItemCount _count)
	{
		return _count == ItemCount.One ? onePosition : twoPositions;
	}

	/// <summary>
	/// An icon to show instead of the recipe item's own; no entity carries one, so callers fall
	/// back to the item's icon.
	/// </summary>
	protected Sprite GetSawingIcon(EntityBase _entity)
	{
		return null;
	}

	/// <summary>
	/// Hides the panel and every recipe cell but the dragged one, so the map stays visible.
	/// </summary>
	protected void HidePanelAndItems()
	{
		panel.SetActive(false);
		foreach (var element in RecieptItems.Elements)
			if (element.GetComponent<DragItemPrefab>().ItemId != draggedReciepe)
				element.SetActive(false);
	}

	protected void ShowPanel()
	{
		panel.SetActive(true);
	}

	/// <summary>
	/// The recipe cell for the item in the open feed window, or null.
	/// </summary>
	public static GameObject GetItemObject(ItemData _item)
	{
		var window = GUIManager.Instance.GetWindow<UIFeedBase>();
		if (window == null || !window.IsOpened || _item == null)
			return null;
		foreach (var element in window.RecieptItems.Elements)
			if (element.activeSelf && element.GetComponent<DragItemPrefab>().ItemId == _item.id)
				return element;
		return null;
	}
}
