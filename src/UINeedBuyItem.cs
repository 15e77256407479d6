/*
 * Lists the required items as buy rows and turns the OK toggle on only when the player holds
 * enough of every item.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;

public class UINeedBuyItem : UINeedItem
{
	public override void SetItems(IList<Item> items)
	{
		if(!IsOpened)
			Open();

		int k = 0;

		itemsList.Clear();

		// Each row's callback reruns SetItems with the same list, which redraws every row and
		// rechecks the button.
		foreach (var item in items) {
			(itemsList.getElement(k++) as BuyItemPrefab).Init(item, () => SetItems(items) );
		}

		CheckButtonActive(items);
	}

	protected void CheckButtonActive(IList<Item> items)
	{
		bool active = true;
		
		foreach (var item in items) {
			int itemCount = (int)item.Count;
			int collectionCount = Player.Current.Items.ItemCount(item.id);
			// Needing 3 while owning 2 makes active false, and it stays false after that; an empty
			// list leaves it true.
			active &= itemCount <= collectionCount;
		}

		okButton.GetComponent<SpriteToggle> ().Active = active;
	}
}
