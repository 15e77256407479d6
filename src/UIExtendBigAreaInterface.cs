/*
 * Does the same as UIExtendAreaInterface: a level check, then a price list and a payment that
 * unlocks the area. It is built on UINeedItem and keeps the base window's title and description
 * keys. Below the area's level, no window opens and only the floating level message appears.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;

public class UIExtendBigAreaInterface : UINeedItem {
    Area _myArea;
    int _minLevel;
    IList<Item> needs;

    protected void ExtendStorage() {
        _myArea.Set(true, true);
        _myArea.ToggleHighlight(false);
        Close();
    }

    public override void OkButtonClick() {
        // The area is set only from the payment's success callback.
        Payment.Pay(needs, ExtendStorage, null, gameObject, "Buy");
    }

    private void Init(Area area) {
        _myArea = area;
        _minLevel = _myArea.Level;
        if (Player.Current.level >= _minLevel) {
            if (!IsOpened)
                Open();
            needs = _myArea.ItemPrice;
            SetItems(needs);
        } else {
            SoaringText.instance.Init(_minLevel, 1f);
            SoaringText.instance.hideMessage += instance_hideMessage;
        }
    }

    protected void instance_hideMessage() {
        _myArea.ToggleHighlight(false);
    }

    public override void OnClose() {
        _myArea.ToggleHighlight(false);
        base.OnClose();
    }

    public static void Show(Area area) {
        GUIManager.Instance.GetWindow<UIExtendBigAreaInterface>().Init(area);
    }
}
