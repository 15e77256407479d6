/*
 * Base window that lists items with their counts and wires the close and OK buttons while it is
 * open. OnOpen adds the listeners, and OnClose removes every listener from both buttons, so
 * listeners added elsewhere last only until the window closes. Show opens the shared window, fills
 * it, and makes OK close it.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using System.Collections.Generic;


public class UINeedItem : WindowBase
{
	[SerializeField]
	protected Button closeButton;
	[SerializeField]
	protected Button okButton;
	[SerializeField]
	protected GUIList itemsList;

    public virtual void SetItems(IList<Item> items)
	{
		int k = 0;

		itemsList.Clear();

		foreach (var item in items) {
			(itemsList.getElement(k ++) as ItemPrefab).Init(item.id, item.Count.ToString());
		}
	}

	/// <summary>
	/// This does nothing here; subclasses put their confirm action in it.
	/// </summary>
	public virtual void OkButtonClick()
	{
	}

	public override void OnOpen()
	{
		closeButton.onClick.AddListener(() => Close());
		okButton.onClick.AddListener(OkButtonClick);
	}

	public override void OnClose()
	{
		closeButton.onClick.RemoveAllListeners();
		okButton.onClick.RemoveAllListeners();
	}

	public static void Show(IList<Item> items, string titleText)
	{
		UINeedItem wnd = GUIManager.Instance.GetWindow<UINeedItem>();

		wnd.Open();

		wnd.SetItems(items);

		wnd.okButton.onClick.AddListener(() => wnd.Close());
	}
}
