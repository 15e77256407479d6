/*
 * A purchase window for unlocking a map area, showing the price items as pictures. Show passes an
 * area to Init. If the player's level is at least the area's level, the window opens and lists the
 * area's price. Otherwise a floating level message appears, and the area's highlight is cleared
 * when that message hides. Paying through the OK button runs ExtendStorage, which sets the area,
 * clears its highlight and closes the window.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;

public class UIExtendAreaInterface : UINeedBuyItemWithPicture {
    Area _myArea;
    int _minLevel;
    IList<Item> needs;

    protected void ExtendStorage() {
        _myArea.Set(true, true);
        _myArea.ToggleHighlight(false);
        Close();
    }

    public override void OkButtonClick() {
        // ExtendStorage is the success callback, so the area changes only after the payment goes
        // through.
        Payment.Pay(needs, ExtendStorage, null, gameObject, "Buy");
    }

    private void Init(Area area) {
        _myArea = area;
        _minLevel = _myArea.Level;
        if (Player.Current.level >= _minLevel) {
            // Opens only when the window is closed; a repeated Show just replaces the area and the
            // price list.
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
        GUIManager.Instance.GetWindow<UIExtendAreaInterface>().Init(area);
    }

    protected override string LocaleKeyDescription() {
        return "get_area_text";
    }

    protected override string LocaleKeyTitle() {
        return "learn_area";
    }
}
