/*
 * Queues dropped items and shows them one at a time in a window with the item's icon. Show queues
 * a new id, then opens the window once other windows have closed. The window closes on a click, on
 * the camera's pre-click or after time seconds. Closing runs drop, which hands the head item to
 * the HUD particles, removes it and reopens the window for the next item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemDropInterface : WindowBase, IPointerClickHandler, IEventSystemHandler
{
	[SerializeField]
	private Image itemImage;

	public static ItemDropInterface instance;

	private Action drop;

	private List<Item> queue = new List<Item>();

	public float time = 3f;

	public void Show(int id, int count, bool isNew = true)
	{
		// After a payment nothing is shown and pending items are discarded.
		if (Payment.DidPaid)
		{
			this.drop = null;
			this.queue.Clear();
			return;
		}
		if (isNew)
		{
			bool isQueued = false;
			foreach (Item current in this.queue)
			{
				// An id already in the queue is not added again, and its count is not merged.
				if (current.id == id)
				{
					isQueued = true;
					break;
				}
			}
			if (!isQueued)
			{
				this.queue.Add(new Item(id, count));
			}
		}
		this.drop = delegate
		{
			this.GiveNextItem();
		};
		UIMainInterface.MainInterface.WaitCloseWindows(delegate
		{
			this.OpenWindow();
		}, 0f);
	}

	public override bool Open(EntityBase _entity)
	{
		// An empty queue refuses to open.
		if (this.queue.Count > 0)
		{
			this.itemImage.sprite = this.queue[0].Data.icon;
			return base.Open(_entity);
		}
		return false;
	}

	public override void OnOpen()
	{
		GUIVignette.Show(5f);
		GameCamera.instance.preClick += new GameCamera.EventHandler(this.OnPreClick);
		base.StartCoroutine(this.Wait());
	}

	public override void OnClose()
	{
		GUIVignette.Hide(5f);
		GameCamera.instance.preClick -= new GameCamera.EventHandler(this.OnPreClick);
		this.drop.Execute();
	}

	private void OnPreClick()
	{
		base.StopAllCoroutines();
		this.Close(false);
	}

	protected override void Awake()
	{
		ItemDropInterface.instance = this;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		this.Close(false);
	}

	public IEnumerator Wait()
	{
		yield return new WaitForSeconds(this.time);
		this.Close(false);
		yield break;
	}

	private void GiveNextItem()
	{
		if (this.queue.Count == 0)
		{
			return;
		}
		int current = Player.Current.Items.ItemCount(this.queue[0].id);
		HUD.instance.SetupResourceParticles(this.queue[0].id, Vector3.zero, (int)this.queue[0].Count, current);
		this.queue.Remove(this.queue[0]);
		if (this.queue.Count >= 1)
		{
			// isNew is false so the next head item reopens the window without being queued a
			// second time.
			this.Show(this.queue[0].id, (int)this.queue[0].Count, false);
		}
	}

	private void OpenWindow()
	{
		this.Open(null);
	}
}
