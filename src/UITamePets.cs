/*
 * Pet taming prompt that shows the pet's picture and localized name together with the required
 * items, and pays for them on OK. Each Init call replaces the OK and close listeners, and closing
 * counts as a decline.
 */
using System.Collections.Generic;
using Mimenia.SDK.Items;
using UnityEngine.UI;
using UnityEngine;

public class UITamePets : UINeedQuestItem
{
	[SerializeField]
	private Image petImage;

	[SerializeField]
	private Text petName;

	public void Init(Sprite _petAvatar, string _petName, List<Item> _items, Payment.EventHandler onPayAccepted, Payment.EventHandler onPayDeclined = null)
	{
		petImage.sprite = _petAvatar;
		petName.text = Language.Get(_petName);

		okButton.onClick.RemoveAllListeners();
		okButton.onClick.AddListener(() => {
			Close();
			// The OK handler pays for the items field as it stands when clicked, which Init fills
			// further down.
			Payment.Pay(items, onPayAccepted, onPayDeclined, gameObject, "speedup");
		});

		closeButton.onClick.RemoveAllListeners();
		closeButton.onClick.AddListener(() => {
			Close();
			if(onPayDeclined != null) {
				onPayDeclined.Invoke();
			}
		});

		// The items go into a new list, so later changes to the caller's list do not change what
		// is paid.
		items = new List<Item>();
		items.AddRange(_items);

		RefreshItems();
		CheckButtonActive(items);
	}

	private void RefreshItems()
	{
		int k = 0;

		itemsList.Clear();
		
		foreach (Item item in items) {
			(itemsList.getElement(k++) as BuyItemPrefab).Init(item, RefreshItems);
		}
	}

	public override void OkButtonClick()
	{
		Payment.Pay(items, null, null, null, "Payment.Pay");
	}
}
