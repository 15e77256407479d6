/*
 * Shows one required item as "owned/needed" and, when the player is short, offers to buy the
 * shortfall for hard currency. Init stores the item and the parent's refresh callback, sets the
 * icon, then CheckEnough fills in the row; a successful purchase calls the parent back so it can
 * rebuild its rows.
 */
using System;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Quests;

public class BuyItemPrefab:ItemPrefab
{
    [SerializeField] protected Text price;
    [SerializeField] protected Button buyItemButton;
    [SerializeField] protected Image okImage;
    protected Item myItem;
    protected int gemPrice;
    protected Action refreshParent;
    [SerializeField] protected Button ImageButton;

    void Awake()
    {
      if (ImageButton == null)
      {
        Debug.LogWarning("нет кнопки " + gameObject.name);
        return;
      }
      // The hint window reads myItem at click time, so it shows whatever item the latest Init
      // stored.
      ImageButton.onClick.AddListener(()=>{
          GUIManager.Instance.GetWindow<UIItemHInt>().Init(myItem);
      });
    }

    protected void BuyItem()
    {
      Payment.PurchaseShortage(new System.Collections.Generic.List<Item>{myItem},()=>{refreshParent.Execute();}, null, gameObject, "Buy: " + myItem.name);
    }

    protected virtual void CheckEnough()
    {
      // Example: needed 5 and owned 2 gives "2/5" in BadColor, hides okImage, shows the buy
      // button's parent and prices an Item of 3 units.
      int neededItem = (int)myItem.Count;
      int yourItem   = Player.Current.Items.ItemCount(myItem.id);
      bool enough    = neededItem <= yourItem;
      countText.color = (enough)? GoodColor : BadColor;
      countText.text  = yourItem + "/" + neededItem;
      okImage.enabled = enough;
      buyItemButton.transform.parent.gameObject.SetActive(!enough);
      if (!enough)
      {
        // Clearing first keeps repeated checks from stacking several BuyItem handlers on the same
        // button.
        buyItemButton.onClick.RemoveAllListeners();
        buyItemButton.onClick.AddListener(BuyItem);
        gemPrice = Payment.GetHardPrice(new Item(myItem.id, neededItem - yourItem));
        price.text = gemPrice.ToString();
      }
    }

    public virtual void Init(Item item, Action refresh)
    {
      refreshParent = refresh;
      myItem = item;
      image.sprite = ItemDatabase.instance[item.id].icon;
      CheckEnough();
    }

    public virtual void Init(QuestInfo quest, Item item, Action<QuestInfo> refresh)
    {
    }
    
}
