/*
 * Repair prompt for the delivery building. It lists the required items under a localized title and
 * text, and on OK it runs the stored upgrade callback and then closes.
 */
using System.Collections.Generic;
using Mimenia.SDK.Items;
using Mimenia.SDK.GUI;
using System;

public class UIRepairDelivery : UINeedBuyItemWithPicture
{
	private Action _onUpgrade;

	/// <summary>
	/// This fetches the shared window and fills it, and SetItems opens the window if it is closed.
	/// </summary>
	public static void Show(IList<Item> items, Action onUpgrade)
	{
		GUIManager.Instance.GetWindow<UIRepairDelivery>().Set(items, onUpgrade);
	}

	private void Set(IList<Item> items, Action onUpgrade)
	{
		_onUpgrade = onUpgrade;

		SetItems(items);
	}

	public override void OkButtonClick()
	{
		if (_onUpgrade != null)
		{
			_onUpgrade();
		}

		Close();
	}

    protected override string LocaleKeyDescription()
    {
        return "repair_delivery_text";
    }

    protected override string LocaleKeyTitle()
    {
        return "repair_delivery";
    }
}
