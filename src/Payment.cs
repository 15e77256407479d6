/*
 * Charges the current player for item prices, either in gems directly or, when stock is short, by
 * offering to cover the missing part with gems through a resources window. Pay and
 * PurchaseShortage share two helpers: GetResourceShortage finds what is missing, and GetHardPrice
 * converts that into a gem cost. Gem-funded payments call DoPay, which raises DidPaid for half a
 * second on a coroutine hosted by Player.Current.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;

public static class Payment
{
    public delegate void EventHandler();

    private static Coroutine payment;
    private static GUIManager gui { get { return GUIManager.Instance; } }
    public static bool DidPaid { get; private set; }

    private static void DoPay()
    {
        DidPaid = true;

        // Restarting the timeout extends the DidPaid window, so an earlier timer cannot clear it
        // early.
        if (payment != null)
            Player.Current.StopCoroutine(payment);
        payment = Player.Current.StartCoroutine(PayTimeout());
    }

    static IEnumerator PayTimeout()
    {
        yield return new WaitForSeconds(.5f);
        DidPaid = false;
        payment = null;
    }

    public static void Pay(Item item, EventHandler payAcceptedFunc = null, EventHandler payDeclinedFunc = null, GameObject obj = null, string tag = "Payment.Pay")
    {
        var playerItems = Player.Current.Items;
        // Gem prices skip the shortage window: if the player lacks gems, the bank opens with the
        // tag and the decline callback runs.
        if (item.id == playerItems.Gems.id)
        {
            var price = new List<Item> { item };
            if (Player.Current.Items.CanRemoveItems(price))
            {
                Player.Current.Items.RemoveItems(price, obj, tag);
                DoPay();
                if (payAcceptedFunc != null)
                    payAcceptedFunc();
            }
            else
            {
                UIBank.ShowGem(tag);
                if (payDeclinedFunc != null)
                    payDeclinedFunc();
            }
        }
        else
        {
            // Non-gem items are wrapped in a list and handled by the list overload.
            List<Item> price = new List<Item> { item };
            Pay(price, payAcceptedFunc, payDeclinedFunc, obj, tag);
        }
    }

    public static void Pay(IList<Item> price, EventHandler payAcceptedFunc = null, EventHandler payDeclinedFunc = null, GameObject obj = null, string tag = "Payment.Pay")
    {
        // A single gem item takes the same direct path as the Item overload and returns.
        if (price.Count == 1)
        {
            var item = price[0];
            var playerItems = Player.Current.Items;
            if (item.id == playerItems.Gems.id)
            {
                var res = new List<Item> { item };
                if (Player.Current.Items.CanRemoveItems(res))
                {
                    Player.Current.Items.RemoveItems(res, obj, tag);
                    DoPay();
                    if (payAcceptedFunc != null)
                        payAcceptedFunc();
                }
                else
                {
                    UIBank.ShowGem(tag);
                    if (payDeclinedFunc != null)
                        payDeclinedFunc();
                }
                return;
            }
        }

        var shortage = GetResourceShortage(price);
        if (shortage.Count == 0)
        {
            // Paying wholly from stock leaves DidPaid untouched.
            Player.Current.Items.RemoveItems(price, obj, tag);
            if (payAcceptedFunc != null)
                payAcceptedFunc();
        }
        else
        {
            var w = gui.GetWindow<UINeedResourcesInterface>();
            var gemPrice = GetHardPrice(shortage);
            // Confirming spends the gem price, then RemoveItems takes whatever part of the price
            // the player holds. Declining in the window runs payDeclinedFunc directly.
            w.Set(shortage, gemPrice, () =>
            {
                var gemId = Player.Current.Items.Gems.id;
                var gemItem = new List<Item> { new Item(gemId, gemPrice) };
                if (Player.Current.Items.CanRemoveItems(gemItem))
                {
                    DoPay();
                    Player.Current.Items.RemoveItems(gemItem, obj, tag);
                    RemoveItems(price);
                    w.Close(false);
                    if (payAcceptedFunc != null)
                        payAcceptedFunc();
                }
                else
                {
                    UIBank.ShowGem(tag);
                    if (payDeclinedFunc != null)
                        payDeclinedFunc();
                }
            }, payDeclinedFunc);
            w.Open();
        }
    }

    /// <summary>
    /// Buys only the missing resources and spends none of the items themselves; it accepts at once
    /// when nothing is missing.
    /// </summary>
    public static void PurchaseShortage(List<Item> items, EventHandler payAcceptedFunc = null, EventHandler payDeclinedFunc = null, GameObject obj = null, string pStatisticTag = "Empty tag")
    {
        var shortage = GetResourceShortage(items);
        if (shortage.Count == 0)
        {
            if (payAcceptedFunc != null)
                payAcceptedFunc();
        }
        else
        {
            var w = gui.GetWindow<UINeedResourcesInterface>();
            var gemPrice = GetHardPrice(shortage);
            w.Set(shortage, gemPrice, () =>
            {
                var GemId = Player.Current.Items.Gems.id;
                var GemItem = new List<Item> { new Item(GemId, gemPrice) };
                if (Player.Current.Items.CanRemoveItems(GemItem))
                {
                    DoPay();
                    Player.Current.Items.RemoveItems(GemItem, obj, pStatisticTag);
                    // The bought shortage is added to the inventory, so the player ends up holding
                    // the full amounts: needing 100 while holding 60 adds 40.
                    Player.Current.Items.AddItems(shortage, null, ProcessMethod.NoCheck, DisplayType.Normal);
                    w.Close(false);
                    if (payAcceptedFunc != null)
                        payAcceptedFunc();
                }
                else
                {
                    UIBank.ShowGem(pStatisticTag);
                    if (payDeclinedFunc != null)
                        payDeclinedFunc();
                }
            }, payDeclinedFunc);
            w.Open();
        }
    }

    private static List<Item> GetResourceShortage(IList<Item> price)
    {
        var sh = new List<Item>();
        foreach (var a in price)
        {
            // Only positive differences are kept: a price of 100 with 60 held yields an item of
            // 40, while 100 held yields nothing.
            var amount = (int)a.Count - Player.Current.Items.ItemCount(a.id);
            if (amount > 0)
                sh.Add(new Item(a.id, amount));
        }
        return sh;
    }

    public static int GetHardPrice(List<Item> items)
    {
        var gemPrice = 0;
        foreach (var item in items)
            gemPrice += GetHardPrice(item);
        return gemPrice;
    }

    public static int GetHardPrice(Item item)
    {
        // Coins and goods are converted. The basic currency costs ceil(count × SoftToHard) gems,
        // and the other goes through GamePricing.CoinPrice. Any other item is priced at its count
        // in gems.
        if (item.id == Player.Current.Items.Coins.id ||
            item.id == Player.Current.Items.Goods.id)
            return item.id == ItemDatabase.instance.basicCurrencyId
            ? Mathf.CeilToInt((int)item.Count * ItemDatabase.instance.SoftToHard)
            : GamePricing.CoinPrice((int)item.Count);
        return (int)item.Count;
    }

    public static int GetShortageHardPrice(List<Item> items)
    {
        // Gem cost of only the missing part of a price.
        var shortage = GetResourceShortage(items);
        return GetHardPrice(shortage);
    }

    private static void RemoveItems(IList<Item> items)
    {
        foreach (var item in items)
        {
            // Removes the full count when stock covers it, otherwise everything held: 100 required
            // with 60 held removes 60, the other 40 having been paid in gems.
            var shortage = (int)item.Count - Player.Current.Items.ItemCount(item.id);
            Player.Current.Items.RemoveItems(shortage <= 0 ? new List<Item> { new Item(item.id, (int)item.Count) } : new List<Item> { new Item(item.id, Player.Current.Items.ItemCount(item.id)) });
        }
    }
}
