/*
 * Sale variant of the storage confirmation window. Init prices the entity in coins and shows that
 * price, and then base.Init binds OK to this class's OkButtonClick. That handler removes a house's
 * fence and sells the entity for the stored priceItem. The Close button is wired on open and
 * cleared on close, alongside the base class's buttons.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Fences;
using Mimenia.SDK.Items;

using UnityEngine.UI;

public class UISaleBuilding : UIMoveBuildingsInStorage
{
    [UnityEngine.SerializeField]
    protected Button closeButton;

    [UnityEngine.SerializeField]
    protected Image priceIcon;

    [UnityEngine.SerializeField]
    protected Text priceText;

    private Item priceItem;

    /// <summary>
    /// Hides the base Show, so this call opens the sale window rather than the storage window.
    /// </summary>
    public static new void Show(EntityBase entity)
    {
        Mimenia.SDK.GUI.GUIManager.Instance.GetWindow<UISaleBuilding>().Init(entity);
    }

    public override void Init(EntityBase entity)
    {
        // For factories, farms and houses, any pending road path edits are cancelled before the
        // sale dialog appears.
        bool hasPath = entity.EntityData.Category == EntityCategory.Factory ||
            entity.EntityData.Category == EntityCategory.Farm ||
            entity.EntityData.Category == EntityCategory.House;

        if (hasPath)
        {
            Mimenia.SDK.Road.Path.Instance.CancelChanges();
        }

        Item fenceItem = null;
        // For a house that has a fence, the fence is rebuilt and its price is later added to the
        // sale value.
        if (entity.EntityData.Category == EntityCategory.House)
        {
            if (HouseFenceBuilder.Instance.FenceExists(entity.ID))
            {
                HouseFenceBuilder.Instance.ReBuild(entity.ID);
                fenceItem = HouseFenceBuilder.Instance.GetFencePrice(entity.ID);
            }
        }

        var entityPrice = EntityHelper.SellPrice(entity.EntityData);
        var coinsId = Player.Current.Items.Coins.id;
        // Non-coin prices are converted through the item's BasicPrice. Both branches keep 75
        // percent, truncated by the int cast: 10 items with BasicPrice 20 give 150 coins, and a
        // coin price of 7 gives 5.
        priceItem = entityPrice.id != coinsId ? new Item(coinsId, (int)(entityPrice.Data.BasicPrice * entityPrice.Count * .75f)) : new Item(coinsId, (int)(entityPrice.Count * .75f));

        if (fenceItem != null)
        {
            priceItem += fenceItem.id != coinsId ? new Item(coinsId, (int)(fenceItem.Data.BasicPrice * fenceItem.Count * .75f)) : new Item(coinsId, (int)(fenceItem.Count * .75f));
        }

        priceIcon.sprite = priceItem.Data.icon;
        priceText.text = priceItem.Count.ToString();

        houseIcon.sprite = entity.EntityData.icon;

        // Called last, so the OK listener it adds runs OkButtonClick with the priceItem computed
        // above.
        base.Init(entity);
    }

    public override void OkButtonClick(EntityBase entity)
    {
        Close();

        StartCoroutine(UIMainInterface.MainInterface.ResetObject(false));
        
        if (entity.EntityData.Category == EntityCategory.House)
        {
            HouseFenceBuilder.Instance.DeleteFence(entity.ID);
        }

        // Sells for the priceItem set by the latest Init, not a value recomputed here.
        Player.Current.Entities.SaleEntity(entity, priceItem);
    }

    public override void OnOpen()
    {
        closeButton.onClick.AddListener(() =>
        {
            Close();
        });

        base.OnOpen();
    }

    public override void OnClose()
    {
        closeButton.onClick.RemoveAllListeners();
        base.OnClose();
    }
}
