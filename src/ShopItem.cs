/*
 * Fills one shop tile and lets the player drag it out of the scroll list to start building.
 * Init(EntityData) shows a shop entity, Init(int) one taken from storage, and Init(int, int) a
 * plain item icon with a count. Each Init resets the tile through ClearAll, then picks a layout
 * from the entity's Buyable result: price and description when AllGood, otherwise a CanNotBuy
 * layout, some of which store an _openTabs action that a drag runs instead of building. Drag
 * events are always forwarded to the enclosing ScrollRect so the list keeps scrolling, while
 * dragger follows the pointer. Static lastBought and openShop tie a finished build back to
 * reopening the shop through the EntityBuilder events.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Entities;
using UnityEngine.EventSystems;
using Mimenia.SDK;
using Mimenia.SDK.Tools;

public class ShopItem : GUIItem, IPointerClickHandler, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    [SerializeField]
    Image image;
    [SerializeField]
    Image newBuildingImage;
    [SerializeField]
    Text priceText;
    [SerializeField]
    Image coinImage;
    [SerializeField]
    Image attentionImage;
    [SerializeField]
    Image peopleImage;
    [SerializeField]
    Image coinBGImage;
    [SerializeField]
    Text nameText;
    [SerializeField]
    Text descriptionText;
    [SerializeField]
    GUIList descriptionItems;
    [SerializeField]
    Button infoButton;
    [SerializeField]
    Text saledText;
    [SerializeField]
    Image saledImage;
    [SerializeField]
    Text countText;
    [SerializeField]
    Image arrowImage;
    [SerializeField]
    Image bgImage;
    [SerializeField]
    Sprite defaultFrame;
    [SerializeField]
    Sprite goldFrame;
    [SerializeField]
    Sprite infoFrame;
    /// <summary>
    /// Pack from entity.GetPack(null); when null, prices fall back to zero of the basic currency
    /// and owned/max counts stay hidden.
    /// </summary>
    EntityBuildData entityBuildData;
    [SerializeField]
    Transform dragger;
    /// <summary>
    /// Read only by HideBage, to decide whether scrolling may show the new-building badge again.
    /// </summary>
    bool newItem;
    ScrollRect scroller;
    /// <summary>
    /// True for shop tiles and false for storage tiles; passed to EntityBuilder.CreateDraggable
    /// when the tile is dragged out.
    /// </summary>
    bool takeMoney = true;
    bool _active = false;
    public EntityData entity { get; protected set; }
    /// <summary>
    /// When false, OnDrag only scrolls. The setter also switches the image between no material and
    /// grayscale, whereas writing _active directly leaves the material unchanged.
    /// </summary>
    bool Active
    {
        get
        {
            return _active;
        }
        set
        {
            _active = value; image.material = (value ? null : Materials.Get(MaterialType.Grayscale));
        }
    }
    /// <summary>
    /// Builds the info view: owned/max count, then either the localized "_info" text or a
    /// description row read from the entity's first recipe.
    /// </summary>
    void SetDescriptionInfoList()
    {
        ClearAll();

        // Owned/max, e.g. 2 built with maxSelfCount 5 shows "2/5".
        if (entityBuildData != null && entityBuildData.maxSelfCount > 0)
        {
            priceText.text = Player.Current.Entities.GetEntities(entity).Count + "/" + entityBuildData.maxSelfCount;
            priceText.enabled = true;
        }
        else
            priceText.enabled = false;

        ComponentJobQueueSettings jobQueue = entity.GetSettings<ComponentJobQueueSettings>();
        if (jobQueue == null || jobQueue.RecipeList == null || jobQueue.RecipeList.Count < 1)
        {
            descriptionText.enabled = true;
            arrowImage.enabled = false;
            descriptionText.text = (entity.name + "_info").Localize();
        }
        else
        {
            descriptionText.enabled = false;
            arrowImage.enabled = true;

            if (jobQueue.RecipeList != null && jobQueue.RecipeList.Count > 0)
            {
                // Only the first recipe is described. Slots are taken with ++i, so skipped parts
                // leave no gap: a recipe with no time fills slot 0 with input and slot 1 with
                // output.
                var recipe = jobQueue.RecipeList[0];
                int i = -1;
                ShopItemDescriptionPrefab descriptionPrefab;
                // Only the last component's count and icon are shown; -1 marks a recipe with no
                // components.
                int needItemCount = (recipe.Components != null && recipe.Components.Count > 0) ? recipe.Components[recipe.Components.Count - 1].Count : -1;
                if (needItemCount > 0)
                {
                    descriptionPrefab = descriptionItems.getElement(++i, true) as ShopItemDescriptionPrefab;
                    descriptionPrefab.Init(recipe.Components[recipe.Components.Count - 1].Data.icon, needItemCount, false);
                }
                int needTime = recipe.Time;
                if (needTime > 0)
                {
                    descriptionPrefab = descriptionItems.getElement(++i, true) as ShopItemDescriptionPrefab;
                    descriptionPrefab.Init(Clocks.SecToTime(needTime));
                }
                int resultItemCount = recipe.Item.Count;
                if (resultItemCount > 0)
                {
                    descriptionPrefab = descriptionItems.getElement(++i, true) as ShopItemDescriptionPrefab;
                    descriptionPrefab.Init(recipe.Item.Data.icon, resultItemCount, true);
                }
                Population.PopulationInfo popInfo = Population.GetPopulationInfo(entity);
                int resultPeopleCount = popInfo.Limit;
                // Replaces any owned/max text with the "+N" population the entity provides.
                if (resultPeopleCount > 0)
                {
                    coinImage.enabled = true;
                    coinImage.sprite = ShopWindow.GetPriceSprite(SpritesEnum.People);
                    priceText.enabled = true;
                    priceText.text = "+" + resultPeopleCount;
                }
            }
        }
    }
    /// <summary>
    /// Shop-view description row: the population limit first, then, only when a recipe is given,
    /// required people and output count.
    /// </summary>
    void SetDescriptionList(ItemCraftData recipe = null)
    {
        int i = -1;
        ShopItemDescriptionPrefab descriptionPrefab;
        Population.PopulationInfo popInfo = Population.GetPopulationInfo(entity);
        int pplCount = popInfo.Limit;
        if (pplCount > 0)
        {
            descriptionPrefab = descriptionItems.getElement(++i, true) as ShopItemDescriptionPrefab;
            descriptionPrefab.Init(pplCount, false);
        }

        if (recipe == null)
            return;

        int needPeople = FilterValues.GetValue<int>(entity, "population", 0);
        if (needPeople > 0)
        {
            descriptionPrefab = descriptionItems.getElement(++i, true) as ShopItemDescriptionPrefab;
            descriptionPrefab.Init(ShopWindow.GetPriceSprite(SpritesEnum.People), needPeople, true);
        }

        int resultItemCount = recipe.Item.Count;
        if (resultItemCount > 0)
        {
            descriptionPrefab = descriptionItems.getElement(++i, true) as ShopItemDescriptionPrefab;
            descriptionPrefab.Init(recipe.Item.Data.icon, resultItemCount, true);
        }
    }
    /// <summary>
    /// Standard shop-view content. It sets Active to true, so the tile can be dragged and its image
    /// has no grayscale.
    /// </summary>
    void DefaultDescription()
    {
        Active = true;
        // Gold frame when the price is in anything other than coins.
        bgImage.sprite = entity.Price().id == Player.Current.Items.Coins.id ? defaultFrame : goldFrame;

        ComponentJobQueueSettings jobQueue = entity.GetSettings<ComponentJobQueueSettings>();
        if (entity.Category == EntityCategory.Decoration || entity.Category == EntityCategory.Fence)
        {
            descriptionText.enabled = false;
            ShopItemDescriptionPrefab descriptionPrefab = descriptionItems.getElement(0, true) as ShopItemDescriptionPrefab;

            int coinsValue = FilterValues.GetValue<int>(entity, "coins", 0);
            int goodsValue = FilterValues.GetValue<int>(entity, "goods", 0);

            // Coins take precedence when both are set: coins 5 and goods 10 show the coin icon
            // with "+5%".
            bool coins = coinsValue > 0;

            descriptionPrefab.Init(coins ? Player.Current.Items.Coins.Data.icon : Player.Current.Items.Goods.Data.icon, coins ? "+" + coinsValue + "%" : "+" + goodsValue + "%");
        }
        else if (entity.Category == EntityCategory.Road)
        {
            descriptionText.enabled = true;
            descriptionText.text = (entity.name + "_info").Localize();
        }
        else if (jobQueue == null)
        {
            descriptionText.enabled = true;
            descriptionText.text = (entity.name + "_info").Localize();
        }
        else
        {
            descriptionText.enabled = false;
            if (jobQueue.RecipeList != null && jobQueue.RecipeList.Count > 0)
            {
                var recipe = (jobQueue.RecipeList == null) ? null : jobQueue.RecipeList[0];
                SetDescriptionList(recipe);
            }
            else
            {
                SetDescriptionList();
            }
        }
    }
    /// <summary>
    /// Storage variant: the price text becomes the number of stored copies, e.g. "x3".
    /// </summary>
    void SetItemDescription(int id)
    {
        DefaultDescription();

        var list = Player.Current.Entities.GetEntitiesInStorage(id);
        priceText.text = "x" + list.Count;
        priceText.enabled = true;
        coinBGImage.enabled = true;
    }
    void SetItemDescription(EntityData ent)
    {
        DefaultDescription();
        Item price = entity.Price();

        coinImage.enabled = true;
        priceText.enabled = true;
        priceText.text = price.Count.ToString();
        // Keeps the current coin sprite when the price has no item data.
        coinImage.sprite = price.Data != null ? price.Data.icon : coinImage.sprite;
        coinBGImage.enabled = true;
        newBuildingImage.enabled = Player.Current.IsNewBuilding(ent.id);
    }
    /// <summary>
    /// The info frame is set after SetDescriptionInfoList because its ClearAll restores the default
    /// frame. The info button is rebound to _back, which Init passes as a call back into itself, so
    /// a second press rebuilds the shop view.
    /// </summary>
    void ShowInfo(Action _back)
    {
        SetDescriptionInfoList();
        bgImage.sprite = infoFrame;
        infoButton.onClick.RemoveAllListeners();
        infoButton.onClick.AddListener(() => _back());
        infoButton.GetComponent<SpriteToggle>().Active = false;
    }
    void CanNotBuy(EntityData ent)
    {
        CanNotBuy(ent, ent.Buyable());
    }
    /// <summary>
    /// Picks one of three layouts: population shortage, custom failure, or limit/level failure.
    /// Only the first two can set _openTabs, which turns the next drag-out into a message.
    /// </summary>
    void CanNotBuy(EntityData ent, EntityData.CanBuyInfo canbuy)
    {
        // Cleared without the setter so the material stays as ClearAll left it; the branches that
        // allow dragging set Active back to true.
        _active = false;
        // Population shortage applies only when the build limit itself is not also reached.
        if (canbuy.Type.CheckFlag(EntityData.CanBuyResult.FailPoplulationLimit) && !canbuy.Type.CheckFlag(EntityData.CanBuyResult.FailLimitReached))
        {
            image.material = null;
            Active = true;
            peopleImage.enabled = true;
            peopleImage.sprite = ShopWindow.GetPriceSprite(SpritesEnum.People);
            attentionImage.enabled = true;
            descriptionText.enabled = true;

            if (entityBuildData != null)
            {
                int limit = entityBuildData.PopulationRequired;
                descriptionText.text = string.Format(EntityData.CanBuyResult.FailPoplulationLimit.ToString().Localize(), limit);
            }

            // Without build data, the price shows as zero of the basic currency.
            Item price = entityBuildData != null ? entityBuildData.Item : new Item(ItemDatabase.instance.basicCurrency, 0);

            coinImage.enabled = true;
            priceText.enabled = true;
            priceText.text = price.Count.ToString();
            coinImage.sprite = price.Data != null ? price.Data.icon : coinImage.sprite;
            coinBGImage.enabled = true;
            _openTabs = () =>
            {
                NeedPeopleMessages.Instance.Show(false);
            };
        }
        else if (canbuy.Type.CheckFlag(EntityData.CanBuyResult.FailCustom) && !canbuy.Type.CheckFlag(EntityData.CanBuyResult.FailLimitReached))
        {
            // The max-people layout appears only when current plus incomplete population exceeds
            // the limit; otherwise the entity is shown as if buyable.
            if (Player.Current.Population.Limit < Player.Current.Population.Value + Population.IncompletePopulationInfo.Value)
            {
                Active = true;

                image.material = null;
                peopleImage.enabled = true;
                peopleImage.sprite = ShopWindow.GetPriceSprite(SpritesEnum.MaxPeople);
                attentionImage.enabled = true;

                Item price = entityBuildData != null ? entityBuildData.Item : new Item(ItemDatabase.instance.basicCurrency, 0);

                coinImage.enabled = true;
                priceText.enabled = true;
                priceText.text = price.Count.ToString();
                coinImage.sprite = price.Data != null ? price.Data.icon : coinImage.sprite;
                coinBGImage.enabled = true;

                _openTabs = () =>
                {
                    NeedPeopleMessages.Instance.Show(true);
                };
            }
            else
            {
                SetItemDescription(ent);
            }
        }
        else
        {
            // Limit or level failure. Active stays false here, so dragging only scrolls the list.
            bgImage.sprite = infoFrame;

            // Level of the last shop pack; "sold out" is shown only once the player has reached
            // it.
            int minLevel = ent.shopPacks[ent.shopPacks.Length - 1].level;
            if (canbuy.Type.CheckFlag(EntityData.CanBuyResult.FailLimitReached) && minLevel <= Player.Current.level)
            {
                saledText.enabled = true;
                saledText.text = string.Format(EntityData.CanBuyResult.FailLimitReached.ToString().Localize());
                saledImage.enabled = true;
            }
            else
            {
                string lvl = string.Empty;
                string canbuymsg = string.Empty;
                if (canbuy.Type.CheckFlag(EntityData.CanBuyResult.FailLimitReached) || canbuy.Type.CheckFlag(EntityData.CanBuyResult.FailInsufficientLevel))
                {
                    foreach (var item in ent.shopPacks)
                    {
                        // lvl keeps the level of the first pack whose maxSelfCount is above the
                        // owned count; later matches are ignored.
                        if (Player.Current.Entities.GetEntities(ent).Count < item.maxSelfCount && lvl == string.Empty)
                        {
                            lvl = item.level.ToString();
                        }
                    }
                    canbuymsg = EntityData.CanBuyResult.FailInsufficientLevel.ToString().Localize();
                }

                // Fallback: first pack's level with canbuy.Message, whose comma-separated keys are
                // each localized and joined with spaces, e.g. "a,b" becomes "A B ".
                if (lvl == string.Empty)
                {
                    lvl = ent.shopPacks[0].level.ToString();
                    canbuymsg = canbuy.Message;
                    var items = canbuymsg.Split(',');
                    canbuymsg = string.Empty;
                    foreach (var item in items)
                    {
                        canbuymsg += item.Localize() + " ";
                    }
                }

                int entityCount = Player.Current.Entities.GetEntities(entity).Count;
                // Owned/max is shown only once at least one is built.
                if (entityBuildData != null && entityCount > 0 && entityBuildData.maxSelfCount > 0)
                {
                    priceText.text = entityCount + "/" + entityBuildData.maxSelfCount;
                    priceText.enabled = true;
                }
                else
                    priceText.enabled = false;
                descriptionText.enabled = true;
                // The chosen level fills the {0} placeholder of the localized message.
                descriptionText.text = string.Format(canbuymsg, lvl);
            }
        }
    }
    /// <summary>
    /// Hides every indicator, empties the description list and drops _openTabs, so nothing from an
    /// earlier Init or from the info view remains.
    /// </summary>
    void ClearAll()
    {
        countText.transform.parent.gameObject.SetActive(false);
        descriptionItems.Clear(0);
        descriptionText.enabled = false;
        arrowImage.enabled = false;
        attentionImage.enabled = false;
        peopleImage.enabled = false;
        _openTabs = null;
        priceText.enabled = false;
        coinBGImage.enabled = false;
        coinImage.enabled = false;
        newBuildingImage.enabled = false;
        attentionImage.enabled = false;
        peopleImage.enabled = false;
        image.material = null;
        bgImage.sprite = defaultFrame;

        saledImage.enabled = false;
        saledText.enabled = false;
    }
    /// <summary>
    /// Shop variant: sets icon and name, rebinds the info button, then lays the tile out from
    /// Buyable.
    /// </summary>
    public void Init(EntityData ent)
    {
        // Ignored while dragging, so a refresh cannot replace the entity being dragged.
        if (IsDragging)
        {
            return;
        }
        entity = ent;
        // Adds the same static handler the static constructor adds to OnGlobalBuilt.
        EntityBuilder.OnGlobalConfirm += EntityBuilder_OnGlobalBuilt;

        takeMoney = true;
        image.sprite = entity.icon;
        nameText.enabled = true;
        nameText.text = entity.name.CapitalLocalize();

        entityBuildData = entity.GetPack(null);

        ClearAll();

        // Decoration, fence and road tiles have no info button.
        if (entity.Category == EntityCategory.Decoration || entity.Category == EntityCategory.Fence || entity.Category == EntityCategory.Road)
            infoButton.gameObject.SetActive(false);
        else
        {
            infoButton.onClick.RemoveAllListeners();
            infoButton.gameObject.SetActive(true);
            infoButton.onClick.AddListener(() => ShowInfo(() => Init(ent)));
            infoButton.GetComponent<SpriteToggle>().Active = true;
        }

        EntityData.CanBuyInfo canbuy = entity.Buyable();

        if (canbuy.Type == EntityData.CanBuyResult.AllGood)
        {
            SetItemDescription(ent);
        }
        else
        {
            CanNotBuy(ent, canbuy);
        }
    }

    /// <summary>
    /// Item variant: icon and "xN" count only, with no info button. _active stays false, so the
    /// tile can only scroll.
    /// </summary>
    public void Init(int id, int count)
    {
        ClearAll();
        infoButton.gameObject.SetActive(false);
        this.nameText.enabled = false;
        _active = false;
        image.sprite = ItemDatabase.instance[id].icon;
        countText.text = "x" + count;
        countText.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Looks up the ScrollRect once and caches it.
    /// </summary>
    ScrollRect Scroller
    {
        get
        {
            if (scroller == null)
                scroller = GetComponentInParent<ScrollRect>();

            return scroller;
        }
    }

    /// <summary>
    /// Storage variant: shows the first stored entity with id and does nothing when none is stored.
    /// takeMoney is false, and the info view returns to this same overload.
    /// </summary>
    public void Init(int id)
    {
        if (IsDragging)
        {
            return;
        }
        var list = Player.Current.Entities.GetEntitiesInStorage(id);
        if (list == null || list.Count < 1)
            return;

        var ent = list[0];
        entity = ent;
        EntityBuilder.OnGlobalConfirm += EntityBuilder_OnGlobalBuilt;


        takeMoney = false;
        image.sprite = entity.icon;
        nameText.enabled = true;
        nameText.text = entity.name.CapitalLocalize();

        ClearAll();

        if (entity.Category == EntityCategory.Decoration || entity.Category == EntityCategory.Fence || entity.Category == EntityCategory.Road)
            infoButton.gameObject.SetActive(false);
        else
        {
            infoButton.onClick.RemoveAllListeners();
            infoButton.gameObject.SetActive(true);
            infoButton.onClick.AddListener(() => ShowInfo(() => Init(id)));
            infoButton.GetComponent<SpriteToggle>().Active = true;
        }

        if (entity.Buyable().Type == EntityData.CanBuyResult.AllGood)
        {
            SetItemDescription(id);
        }
        else
        {
            CanNotBuy(ent);
        }
    }

    /// <summary>
    /// Shows or hides the draggable part of the tile.
    /// </summary>
    public bool ItemActive
    {
        get
        {
            return dragger.gameObject.activeSelf;
        }
        set
        {
            dragger.gameObject.SetActive(value);
        }
    }
    /// <summary>
    /// Every drag begins by marking the tile and forwarding to the scroller.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        IsDragging = true;
        Scroller.OnBeginDrag(eventData);
    }

    /// <summary>
    /// After a build of lastBought's data, reopens the shop for it; an open info-window restriction
    /// clears lastBought instead.
    /// </summary>
    static void EntityBuilder_OnGlobalBuilt(EntityBase entityBase, bool built)
    {
        if (GameCamera.GetRestrictions().CheckFlag(GameCamera.Restriction.InfoWindow)) { lastBought = null; return; }
        if (built)
        {
            if (lastBought == entityBase.EntityData)
            {
                OpenShop(entityBase.EntityData);
            }
        }
    }

    bool IsDragging = false;
    Action _openTabs;
    static EntityData lastBought = null;
    /// <summary>
    /// Rubber-band scale for x and y while below the pop threshold.
    /// </summary>
    static readonly Vector2 dragDelta = new Vector2(2f, 0.1f);
    /// <summary>
    /// Set by OpenShop so it shows the shop at most once per drag-out; reset when a drag pops.
    /// </summary>
    static bool openShop = false;
    Coroutine DragReturnCoroutine;
    /// <summary>
    /// Fraction of screen width the pointer must pass for a drag to pop the entity out.
    /// </summary>
    const float popTreshold = 0.25f;

    /// <summary>
    /// Subscribes once per type, so the handler is shared by all tiles.
    /// </summary>
    static ShopItem()
    {
        EntityBuilder.OnGlobalBuilt += EntityBuilder_OnGlobalBuilt;
    }

    /// <summary>
    /// While the tile is inactive or blocked by the info window, the drag only scrolls.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (!IsDragging)
            return;

        if (!Active || (GameCamera.GetRestrictions().CheckFlag(GameCamera.Restriction.InfoWindow) && GameCamera.CheckUINoChild(gameObject)))
        {
            Scroller.OnDrag(eventData);
            return;
        }

        // Stops a running return animation so it does not fight the pointer.
        if (DragReturnCoroutine != null)
        {
            StopCoroutine(DragReturnCoroutine);
            DragReturnCoroutine = null;
        }

        Scroller.OnDrag(eventData);
        dragger.localPosition = new Vector2(eventData.position.x - eventData.pressPosition.x, eventData.position.y - eventData.pressPosition.y);

        // Uses the pointer's absolute screen x, not the offset: on a 1920-wide screen the entity
        // pops once x passes 480.
        if ((eventData.position.x) / Screen.width > popTreshold)
        {
            openShop = false;
            // Ends the drag first, so later OnDrag calls return early.
            OnEndDrag(eventData);
            dragger.localPosition = Vector3.zero;
            // A stored _openTabs action (a population message) runs instead of building.
            if (_openTabs != null)
            {
                _openTabs();
            }
            else
            {
                lastBought = entity;
                if (entity.Category == EntityCategory.Road)
                {
                    EntityRoadBuilder.CreateDraggable(entity);
                }
                else
                {
                    EntityBuilder.CreateDraggable(entity, takeMoney);
                }
                GUIManager.Instance.GetWindow<ShopWindow>().Close(false);
            }
        }
        else
        {
            // Damps the raw offset set above: 100 px right gives 100^0.65 ≈ 19.95 × 2 ≈ 39.9, and
            // 50 px up gives 5.
            dragger.localPosition = new Vector3(Mathf.Pow(Mathf.Abs(dragger.localPosition.x), 0.65f) * Mathf.Sign(dragger.localPosition.x) * dragDelta.x, dragger.localPosition.y * dragDelta.y);
        }
    }
    /// <summary>
    /// Static entry used after a build; shows the shop only when the entity is still buyable.
    /// </summary>
    public static void OpenShop(EntityData _entity)
    {
        if (openShop)
            return;
        var canbuy = _entity.Buyable();
        if (canbuy.Type == EntityData.CanBuyResult.AllGood)
        {
            openShop = true;
            ShopWindow.Show(_entity);
        }
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        if (!IsDragging)
            return;
        Scroller.OnEndDrag(eventData);
        IsDragging = false;
        // The return animation starts only for active tiles and never twice.
        if (Active && DragReturnCoroutine == null)
        {
            DragReturnCoroutine = StartCoroutine(DragReturn());
        }
    }
    /// <summary>
    /// Shrinks the offset tenfold each frame, e.g. 50 → 5 → 0.5 → 0.05, then snaps to zero.
    /// </summary>
    IEnumerator DragReturn()
    {
        while (dragger.localPosition.magnitude > 0.1f)
        {
            dragger.localPosition = dragger.localPosition * 0.1f;
            yield return null;
        }
        dragger.localPosition = Vector3.zero;
    }
    public void HideBage()
    {
        // The draggable part is shown only while the tile's world y is between -4 and 5.
        ItemActive = transform.position.y > -4 & transform.position.y < 5;
        if (newItem)
            newBuildingImage.enabled = transform.position.y < -4;
    }

    /// <summary>
    /// Any click hides the new-building badge.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        newBuildingImage.enabled = false;
    }
}
