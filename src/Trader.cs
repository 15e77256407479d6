/*
 * Runs a trader that offers a daily list of goods for currency and takes the player's goods for
 * sale, paying the sale price only after a timed wait. Sell queues each item's sell price in
 * Reward, and SendVehicle starts the countdown from their total. Timer or SpeedUp then summon the
 * vehicle; its return, or the end of the wait when there is no vehicle, raises OnAvailable, after
 * which GetReward hands over the currency. Goods, timer and pending rewards are saved under
 * SaveKey through hooks set up in Awake, and both the load path and the level-up path rebuild the
 * goods list when needed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Prime31;
using UnityEngine;
using Random = UnityEngine.Random;

public class Trader : MonoBehaviour
{
    [Tooltip("Товары, которые будут включены в список при первой генерации")]
    public Mimenia.SDK.Items.Item[] FirstGenerationItems;
    /// <summary>
    /// Lazily created by Items; null means the goods were never built, which OnSerialize checks
    /// directly.
    /// </summary>
    protected List<ItemFlagged> items;

    [SerializeField]
    Vehicle TargetObject;

    /// <summary>
    /// Handle of the running Timer coroutine; null means no countdown is active, and StartTimer
    /// relies on that to avoid starting a second one.
    /// </summary>
    Coroutine routine;

    [Tooltip("Ключ для сохранения торговца. Если не указать, то торговец будет сбрасываться при каждой загрузке.")]
    public string SaveKey = "trd";
    [Tooltip("Количество предметов, привозимых торговцем.")]
    public int SellItems = 4;
    [Tooltip("Максимальное количество предметов, которые можно продать торговцу.")]
    public int MaxBuyItems = 4;
    [Tooltip("Уровень, с которого будет доступен торговец")]
    public int Level = 1;
    /// <summary>
    /// Multipliers on an item's BasicPrice: buyKoef sets what the player pays and sellKoef sets
    /// what a sale earns.
    /// </summary>
    [SerializeField]
    float buyKoef = 1.1f;
    [SerializeField]
    float sellKoef = 0.9f;

    [Tooltip("Формула для нахождения времени прибытия торговца после продажи. p - общая выручка с продажи товаров, l - уровень игрока")]
    public Expression WaitTime = new Expression("round(p / (1 + 0.1 * l)) * 30");
    /// <summary>
    /// Currency items owed for sold goods; they stay here until GetReward claims each entry.
    /// </summary>
    public readonly List<Mimenia.SDK.Items.Item> Reward = new List<Mimenia.SDK.Items.Item>();
    /// <summary>
    /// Moment the trader can be used again; it starts at now, so a fresh trader is available at
    /// once.
    /// </summary>
    public DateTime NextAvailable = DateTime.Now;

    public static readonly List<Trader> Traders = new List<Trader>();

    public event Action OnAvailable;

    public List<ItemFlagged> Items
    {
        get { return items ?? (items = new List<ItemFlagged>(SellItems)); }
    }

    public bool IsAvailable
    {
        // Both conditions must hold: the wait has passed, and the vehicle, when one is assigned,
        // is at hand.
        get { return NextAvailable <= DateTime.Now && (TargetObject == null || TargetObject.available); }
    }

    /// <summary>
    /// True as soon as one item is not currency, so an empty list or one holding only currency
    /// gives false.
    /// </summary>
    public bool CanDepart(IList<Mimenia.SDK.Items.Item> _items)
    {
        foreach (var item in _items)
            if (item.Category != ItemCategory.Currency)
                return true;

        return false;
    }

    /// <summary>
    /// Starts the delivery wait after a sale. Without a vehicle the trader is free at once. With a
    /// vehicle, nothing changes while it is still away, so goods sold during a trip only add to
    /// Reward and do not reset the timer. The wait is computed from all of Reward, including
    /// earlier unclaimed entries.
    /// </summary>
    void SendVehicle()
    {
        if (TargetObject == null)
        {
            NextAvailable = DateTime.Now;
            return;
        }

        if (IsAvailable)
        {
            NextAvailable = DateTime.Now.AddSeconds(GetWaitTimeForReward());
            TargetObject.Send(null);
            StartTimer();
        }
    }

    /// <summary>
    /// Predicts the wait a sale of these items would cause by pricing each one with GetSellPrice
    /// and feeding the results to the same formula a real sale uses.
    /// </summary>
    public int GetWaitTime(IList<Mimenia.SDK.Items.Item> _items)
    {
        var prices = new Mimenia.SDK.Items.Item[_items.Count];

        for (int i = _items.Count - 1; i >= 0; i--)
            prices[i] = GetSellPrice(_items[i]);

        return GetWaitTimeForReward(prices);
    }

    int GetWaitTimeForReward()
    {
        return GetWaitTimeForReward(Reward);
    }

    /// <summary>
    /// p is the sum of BasicPrice times Count over the rewards. The result is floored at 1 second,
    /// so a zero or negative formula value still yields a timer.
    /// </summary>
    int GetWaitTimeForReward(IList<Mimenia.SDK.Items.Item> _rewards)
    {
        int total = 0;

        foreach (var item in _rewards)
            total += item.Data.BasicPrice * (int) item.Count;

        var wait = (int) WaitTime.Evaluate(new Expression.Arg("p", total), new Expression.Arg("l", Player.Current.level));

        return Mathf.Max(1, wait);
    }

    public bool IsPendingReward
    {
        get { return Reward.Count > 0; }
    }

    /// <summary>
    /// Does nothing when the wait has already passed or a countdown is already running.
    /// </summary>
    void StartTimer()
    {
        if (NextAvailable > DateTime.Now && routine == null)
            routine = StartCoroutine(Timer());
    }

    /// <summary>
    /// Re-reads NextAvailable every second instead of waiting the whole span. When the time is up
    /// it summons the vehicle, or fires OnAvailable directly when there is none.
    /// </summary>
    IEnumerator Timer()
    {
        var waiter = new WaitForSeconds(1);

        while (NextAvailable > DateTime.Now)
            yield return waiter;

        routine = null;

        if (TargetObject != null)
            TargetObject.Summon(null, 0);
        else
            OnAvailable.Execute();
    }

    public static Trader Current
    {
        get { return Traders.First(); }
    }

    /// <summary>
    /// Cap on how many of an item the player may trade at once: none for a missing, None or
    /// Currency item, 5 for resources and 3 for everything else.
    /// </summary>
    public int GetMaxBuyCount(ItemData _item)
    {
        if (_item == null)
            return 0;

        switch (_item.Category)
        {
            case ItemCategory.None:
            case ItemCategory.Currency:
                return 0;

            case ItemCategory.Resource:
                return 5;

            default:
                return 3;
        }
    }

    /// <summary>
    /// How many units of an item the trader stocks. Items without a recipe, with a recipe above the
    /// player's level, weightless, or in the None, Currency or Tool category are never offered, and
    /// seeds and feed come in 4. Other items gain one unit for every three levels past the recipe
    /// level, capped at 5: player level 10 with recipe level 4 gives 1 + 6 / 3 = 3.
    /// </summary>
    protected int GetSellCount(ItemData _item)
    {
        if (_item == null || _item.Recipe == null || _item.Recipe.Level > Player.Current.level || _item.Weightless)
            return 0;

        switch (_item.Category)
        {
            case ItemCategory.None:
            case ItemCategory.Currency:
            case ItemCategory.Tool:
                return 0;

            default:
                if (_item.GotTag("Seed") || _item.GotTag("Feed"))
                    return 4;
                
                return Mathf.Min(5, 1 + (Player.Current.level - _item.Recipe.Level) / 3);
        }
    }

    /// <summary>
    /// Mathf.Max gets three values here, so the currency amount is the largest of 1, the rounded
    /// price and the item count. Example: BasicPrice 10, Count 3 and buyKoef 1.1 give 33.
    /// </summary>
    public Item GetBuyPrice(Item _item)
    {
        return new Item(ItemDatabase.instance.basicCurrencyId, Mathf.Max(1, Mathf.RoundToInt(_item.Data.BasicPrice*buyKoef*(int)_item.Count), (int)_item.Count));
    }

    /// <summary>
    /// Same rule with sellKoef: BasicPrice 10, Count 3 and 0.9 give 27.
    /// </summary>
    public Item GetSellPrice(Item _item)
    {
        return new Item(ItemDatabase.instance.basicCurrencyId, Mathf.Max(1, Mathf.RoundToInt(_item.Data.BasicPrice*sellKoef*(int)_item.Count), (int)_item.Count));
    }

    /// <summary>
    /// The checks run in order, so an item missing from the list is reported before a lack of
    /// space, and a lack of space before a lack of money.
    /// </summary>
    public Result CanBuy(ItemFlagged _item)
    {
        if (!Items.Contains(_item))
            return Result.NotInTheList;

        var p = GetBuyPrice(_item);

        if (!Player.Current.Items.CanAddItem(_item.id, (int)_item.Count, ProcessMethod.Reject))
            return Result.NotEnoughSpace;

        if (!Player.Current.Items.CanRemoveItem(p))
            return Result.NotEnoughMoney;

        return Result.Success;
    }

    /// <summary>
    /// With _forced the checks are skipped. A lack of money passes the price to Payment.Pay with a
    /// callback that retries as a forced buy. A lack of space opens the storage extension window
    /// instead. The item is added before the currency is taken, and IsBought is stored with the
    /// list when it is saved.
    /// </summary>
    public bool Buy(ItemFlagged _item, bool _forced = false)
    {
        var p = GetBuyPrice(_item);

        if (!_forced)
        {
            var r = CanBuy(_item);

            switch (r)
            {
                case Result.NotEnoughMoney:
                    Payment.Pay(p, () => Buy(_item, true));
                    return false;

                case Result.NotEnoughSpace:
                    UIExtendStorageInterface.Show();
                    return false;

                case Result.NotInTheList:
                    return false;
            }
        }

        Player.Current.Items.AddItem(_item, gameObject, ProcessMethod.Force, DisplayType.Normal);
        Player.Current.Items.RemoveItem(p, (int)p.Count, gameObject, "trader");
        _item.IsBought = true;

        return true;
    }

    public bool CanSell(Mimenia.SDK.Items.Item _item)
    {
        return Player.Current.Items.CanRemoveItem(_item);
    }

    /// <summary>
    /// An empty list cannot be sold. Otherwise the result is true only if every entry returned by
    /// AddItemsToListWithoutDuplicates can be removed from the player's items.
    /// </summary>
    public bool CanSell(IList<Mimenia.SDK.Items.Item> _item)
    {
        if (_item.Count == 0)
            return false;

        var list = Mimenia.SDK.Items.PlayerItems.AddItemsToListWithoutDuplicates(_item);

        foreach (var i in list)
            if (!CanSell(i))
                return false;

        return true;
    }

    /// <summary>
    /// Each item's price is taken before the item is removed and is queued in Reward, so payment
    /// waits for the trip. A forced call skips the stock check.
    /// </summary>
    public bool Sell(IList<Mimenia.SDK.Items.Item> _items, bool _forced = false)
    {
        if (!_forced && !CanSell(_items))
            return false;

        foreach (var item in _items)
        {
            var price = GetSellPrice(item);
            Player.Current.Items.RemoveItem(item, gameObject, "trader");
            Reward.Add(price);
        }

        SendVehicle();

        return true;
    }

    /// <summary>
    /// The reward leaves the list only after the player's items accepted it, so a failed add keeps
    /// it pending.
    /// </summary>
    public bool GetReward(Mimenia.SDK.Items.Item _item)
    {
        if (!Player.Current.Items.AddItem(_item, gameObject, ProcessMethod.Normal, DisplayType.Normal))
            return false;

        Reward.Remove(_item);
        return true;
    }

    /// <summary>
    /// Has no effect once the wait has passed. Otherwise the wait ends now; if a countdown was
    /// running, it is stopped and its final step is run at once, as Timer would run it.
    /// </summary>
    public void SpeedUp()
    {
        if (NextAvailable < DateTime.Now)
            return;

        NextAvailable = DateTime.Now;

        if (routine != null)
        {
            StopCoroutine(routine);
            routine = null;

            if (TargetObject != null)
                TargetObject.Summon(null, 0);
            else
                OnAvailable.Execute();
        }
    }

    /// <summary>
    /// Builds the day's goods. FirstGenerationItems are added only when the list was empty before.
    /// A random resource is then added with a one-in-two chance, and the rest of the list is filled
    /// with random picks, without repeats, from every item GetSellCount allows. The loop stops when
    /// AddItem hits the SellItems cap or a pick is null.
    /// </summary>
    public void GenerateItems()
    {
        bool wasEmpty = Items.Count == 0;
        Items.Clear();

        if (wasEmpty)
        {
            foreach (var _item in FirstGenerationItems)
                AddItem(new ItemFlagged(_item));
        }

        if (Random.value <= 0.5f)
            AddItem(new ItemFlagged((ItemData) ItemDatabase.instance.getByCategory(ItemCategory.Resource).GetRandom<DatabaseEntry>(), 1));

        var candidates = new List<Item>(ItemDatabase.instance.entries.Count);


        foreach (ItemData item in ItemDatabase.instance.entries)
        {
            int count = GetSellCount(item);
            if (count > 0)
                candidates.Add(new Item(item, count));
        }

        while (Items.Count < SellItems)
        {
            var pick = candidates.GetRandom<Item>();

            if (pick == null)
                break;

            candidates.Remove(pick);

            if (!AddItem(new ItemFlagged(pick)))
                break;
        }
    }

    /// <summary>
    /// Rejects additions beyond SellItems, which also limits how many of the fixed first items fit.
    /// </summary>
    bool AddItem(ItemFlagged _item)
    {
        if (Items.Count >= SellItems)
            return false;

        Items.Add(_item);
        return true;
    }

    #region Saving

    /// <summary>
    /// Nothing is saved for a non-current player or below the trader's Level. The time is stored
    /// only while it is still in the future. On a day change the goods are rebuilt first, so the
    /// new list is the one saved. Keys: t for the time, g for the goods, r for the rewards.
    /// </summary>
    JsonObject OnSerialize(Player _player)
    {
        if (!_player.IsCurrent() || _player.level < Level)
            return null;

        var json = new JsonObject();

        if (NextAvailable > DateTime.Now)
            json["t"] = NextAvailable.ToBinary();

        if (_player.IsDateChangedNow)
            GenerateItems();

        if (items != null && items.Count > 0)
        {
            var arr = new JsonArray(items.Count);

            foreach (var i in items)
                arr.Add(i.Serialize());

            json["g"] = arr;
        }

        if (Reward.Count > 0)
        {
            var rew = new JsonArray(Reward.Count);

            foreach (var i in Reward)
                rew.Add(i.Serialize());

            json["r"] = rew;
        }

        return json;
    }

    /// <summary>
    /// A running countdown is stopped first so that the loaded time decides. Without a stored time
    /// the trader is available now. Below the trader's Level only the time is restored. On the same
    /// day the saved goods replace the list; after a day change a new list is generated. Rewards
    /// are then replaced, and TryCall resumes either the countdown or the arrival.
    /// </summary>
    void OnDeserialize(Player _player, JsonObject _jsonObject)
    {
        if (!_player.IsCurrent())
            return;
        
        if (routine != null)
        {
            StopCoroutine(routine);
            routine = null;
        }

        NextAvailable = _jsonObject != null && _jsonObject.ContainsKey("t") ? DateTime.FromBinary(_jsonObject.Get("t", 0L)) : DateTime.Now;

        if (_player.level < Level)
            return;

        JsonArray arr;

        if (!_player.IsDateChanged && _jsonObject != null)
        {
            Items.Clear();
            arr = _jsonObject.Get<JsonArray>("g", null);

            if (arr != null)
                foreach (JsonObject i in arr)
                    Items.Add(new ItemFlagged(i));
            
        }
        else
            GenerateItems();


        Reward.Clear();

        arr = _jsonObject.Get<JsonArray>("r", null);

        if (arr != null)
            foreach (JsonObject i in arr)
                Reward.Add(new Item(i));

        TryCall();
    }

    /// <summary>
    /// Below the trader's Level an available vehicle is sent away. While the wait lasts, the timer
    /// runs. Otherwise goods are filled in if the list is empty, and the vehicle is summoned if it
    /// is away, or else OnAvailable is raised.
    /// </summary>
    void TryCall()
    {
        if (Player.Current.level < Level)
        {
            if (TargetObject != null && TargetObject.available)
                TargetObject.Send(null);
            return;
        }

        if (NextAvailable > DateTime.Now)
        {
            StartTimer();
        }
        else
        {
            if (Items == null || Items.Count == 0)
                GenerateItems();

            if (TargetObject != null && !TargetObject.available)
                TargetObject.Summon(null, 0);
            else
                OnAvailable.Execute();
        }
    }

    void OnReturn()
    {
        OnAvailable.Execute();
    }
    
    #endregion

    #region Monobehaviour

    /// <summary>
    /// Registers the trader and its save hooks. The level-up handler acts only when the player
    /// reaches exactly Level, building the goods and calling the trader.
    /// </summary>
    void Awake()
    {
        Traders.Add(this);

        if (!string.IsNullOrEmpty(SaveKey))
            PlayerData.SerializationSubscribe<JsonObject>(SaveKey, OnSerialize, OnDeserialize);

        if (TargetObject != null)
            TargetObject.onReturn += OnReturn;

        Player.OnLevelUp += _player =>
        {
            if (_player.level == Level)
            {
                GenerateItems();
                TryCall();
            }
        };
    }

    void OnDestroy()
    {
        Traders.Remove(this);
        
        if (!string.IsNullOrEmpty(SaveKey))
            PlayerData.SerializationUnsubscribe(SaveKey);

        if (TargetObject != null)
            TargetObject.onReturn -= OnReturn;
    }

    #endregion

    /// <summary>
    /// Stock entry with a bought flag, saved under "b" and read back as false when absent.
    /// </summary>
    public class ItemFlagged : Mimenia.SDK.Items.Item
    {
        public bool IsBought;

        public ItemFlagged(int id, int pCount)
            : base(id, pCount)
        {
        }

        public ItemFlagged(Mimenia.SDK.Items.Item _item)
            : base(_item)
        {
        }

        public ItemFlagged(ItemData _data, int _count)
            : base(_data, _count)
        {
        }

        public ItemFlagged(JsonObject jData)
            : base(jData)
        {
            IsBought = jData.Get<bool>("b", false);
        }

        public override JsonObject Serialize()
        {
            var jData = base.Serialize();
            jData["b"] = IsBought;
            return jData;
        }
    }

    public enum Result
    {
        Success,
        NotInTheList,
        NotEnoughSpace,
        NotEnoughMoney,
    }
}
