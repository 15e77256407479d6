/*
 * Shows the daily login reward as a row of day cells the player can step through, together with
 * the reward for the current streak day, which is paid when the window closes. The streak index
 * InArow and the collected flag are saved under the "daily" key by the Serialize and Deserialize
 * pair registered in Awake. On a date change both methods advance the streak, or reset it to zero
 * when IsDaily is false or the last configured day has passed. DailyBonusFind turns the configured
 * item for a day into coins or gems. OnOpen fills the reward list and reveals the day cells one by
 * one, and OnClose clears them and calls CollectAll, which pays only once per day.
 */
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;
using Prime31;
using Item = Mimenia.SDK.Items.Item;

public class UIDailyBonus : WindowBase {
    /// <summary>
    /// CELL_WIDTH is the horizontal step of one day cell, LIST_DEF_POS is the grid's starting local
    /// x, and CELL_SHOWN is how many cells fit at once; MoveLeft and MoveRight use all three as
    /// scroll bounds.
    /// </summary>
    private const float CELL_WIDTH = 126.5f;
    private const float LIST_DEF_POS = -400f;
    private const int CELL_SHOWN = 7;

    /// <summary>
    /// Coins and gems returned by DailyBonusFind; the default value has both at zero.
    /// </summary>
    public struct Bonus {
        public int Coins;
        public int Gems;

        public Bonus(int _coins, int _gems) {
            Coins = _coins;
            Gems = _gems;
        }
    }

    [SerializeField] private GUIList daysList;
    [SerializeField] private Button prevButton;
    [SerializeField] private Button nextButton;
    [SerializeField] private ScrollRect scroller;
    [SerializeField] private Button takeButton;
    [SerializeField] private GUIList rewardList;
    /// <summary>
    /// Set in Awake; the static border properties fall back to a GUIManager lookup when it is still
    /// null.
    /// </summary>
    public static UIDailyBonus Instance;
    /// <summary>
    /// Starts empty so that CheckPosition and MoveRight can run before LoadDays has filled it.
    /// </summary>
    private DayItemPrefab[] allDays = new DayItemPrefab[0];

    private bool isCollected;

    /// <summary>
    /// Evaluated with L = player level and K = the day's item count, for example K 10 and L 3 give
    /// 10 + 15 = 25 coins.
    /// </summary>
    [Tooltip("Базовый ежедневный бонус игрока. Зависит от уровня игрока" + "L - Уровень, K - Значение для текущего дня из массива бонусов")]
    public Expression DailyBonusPlayer = new Expression("K + L * 5");

    /// <summary>
    /// Evaluated once per friend with L = that friend's level, for example level 7 gives ceil(7/5)
    /// = 2 extra coins.
    /// </summary>
    [Tooltip("Дополнительный бонус за каждого друга" +
             "L - Уровень, K - Значение для текущего дня из массива бонусов")]
    public Expression DailyBonusFriend = new Expression("ceil(L/5)");

    /// <summary>
    /// One entry per streak day, so the array length is the length of the cycle.
    /// </summary>
    [Tooltip("Ежедневный бонус. Значение из этого массива посылается" +
             " в формулу в качестве аргумента K." +
             "Для рубинов значение формулой не обрабатывается.")]
    public Item[] DailyBonus = new Item[1];

    protected override void Awake() {
        Instance = this;
        // Hooks InARow and IsCollected into the player's saved data under "daily".
        PlayerData.SerializationSubscribe<JsonObject>("daily", Serialize, Deserialize);
        base.Awake();
    }

    public override void OnOpen() {
        prevButton.onClick.AddListener(MoveLeft);
        nextButton.onClick.AddListener(MoveRight);
        // The take button only closes the window; the reward itself is paid by CollectAll in
        // OnClose.
        takeButton.onClick.AddListener(() => Close());
        LoadData();
    }

    public override void OnClose() {
        prevButton.onClick.RemoveAllListeners();
        nextButton.onClick.RemoveAllListeners();
        takeButton.onClick.RemoveAllListeners();
        scroller.onValueChanged.RemoveAllListeners();
        daysList.Clear();
        // Guarded by IsCollected, so closing the window again on the same day pays nothing more.
        CollectAll();
        UIMainInterface.ShowVote();
    }

    void LoadData() {
        int countDays = DailyBonus.Length;
        allDays = new DayItemPrefab[countDays];
        // Coins go into reward slot 0 and gems into the next free slot, so on a day with gems only
        // the gems use slot 0.
        Bonus bonusLast = DailyBonusFind(InARow);
        int gemsReward = bonusLast.Gems;
        int coinsReward = bonusLast.Coins;
        int index = 0;
        ItemPrefab newItemPrefab;
        if (coinsReward > 0) {
            newItemPrefab = (ItemPrefab) rewardList.getElement(index, true);
            newItemPrefab.Init(Player.Current.Items.Coins.id, coinsReward.ToString());
            index++;
        }
        if (gemsReward > 0) {
            newItemPrefab = (ItemPrefab) rewardList.getElement(index, true);
            newItemPrefab.Init(Player.Current.Items.Gems.id, gemsReward.ToString());
        }
        // Stops an earlier reveal loop so that a reopened window does not run two loops writing
        // into allDays.
        StopAllCoroutines();
        StartCoroutine(LoadDays(countDays));
    }

    /// <summary>
    /// Waits one AnimationTime, then creates and shows each day cell with the same delay between
    /// cells; the scroll listener is attached only after every cell exists.
    /// </summary>
    IEnumerator LoadDays(int countDays) {
        yield return new WaitForSeconds(AnimationTime);
        for (var i = 0; i < countDays; i++) {
            var day = (DayItemPrefab) daysList.getElement(i, true);
            allDays[i] = day;
            day.Show(i);
            yield return new WaitForSeconds(AnimationTime);
        }
        scroller.onValueChanged.AddListener(CheckPosition);
        yield return null;
    }

    public static float LeftBorder {
        get {
            // Gives the world x of the previous button; RightBorder below does the same for the
            // next button.
            UIDailyBonus window = Instance ?? (Instance = GUIManager.Instance.GetWindow<UIDailyBonus>());
            return window.prevButton.gameObject.transform.position.x;
        }
    }

    public static float RightBorder {
        get {
            UIDailyBonus window = Instance ?? (Instance = GUIManager.Instance.GetWindow<UIDailyBonus>());
            return window.nextButton.gameObject.transform.position.x;
        }
    }

    /// <summary>
    /// On every scroll change, each created cell is shown again with its own day index; null
    /// entries are cells that have not been revealed yet.
    /// </summary>
    void CheckPosition(Vector2 scrollPos) {
        foreach (DayItemPrefab day in allDays)
            if (day != null)
                day.Show(day.myDay);
    }

    /// <summary>
    /// Moves the grid one cell width to the right to show earlier days; the step is refused once x
    /// is already above LIST_DEF_POS.
    /// </summary>
    void MoveLeft() {
        Vector3 position = daysList.grid.transform.localPosition;
        if (position.x > LIST_DEF_POS)
            return;
        position.x += CELL_WIDTH;
        daysList.grid.transform.localPosition = position;
    }

    void MoveRight() {
        Vector3 position = daysList.grid.transform.localPosition;
        // With 10 days the bound is -400 - 126.5 * 3 = -779.5, and the step is refused once x is
        // below it.
        if (position.x < LIST_DEF_POS - CELL_WIDTH * (allDays.Length - CELL_SHOWN))
            return;
        position.x -= CELL_WIDTH;
        daysList.grid.transform.localPosition = position;
    }

    /// <summary>
    /// The day wraps by the array length, so with 7 entries day 9 uses entry 2. A basic-currency
    /// item gives coins through the player formula, and any other item gives its count as gems.
    /// Every friend always adds coins, even on a gem day. A null or empty array logs an error and
    /// returns a zero bonus.
    /// </summary>
    public Bonus DailyBonusFind(int _day) {
        if (DailyBonus == null || DailyBonus.Length == 0) {
            Debug.LogError("Daily bonus data not found!");
            return new Bonus();
        }
        _day %= DailyBonus.Length;
        Item dailyItem = DailyBonus[_day];
        int gems = 0;
        int coins = 0;
        if (dailyItem.Data.id == ItemDatabase.instance.basicCurrencyId)
            coins = (int) DailyBonusPlayer.Evaluate(Expression.Arg.Make("L", Player.Current.level), 
                                                    Expression.Arg.Make("K", (int) dailyItem.Count));
        else gems = (int) dailyItem.Count;
        foreach (SocialManager.SocialData friend in SocialManager.friends)
            coins += (int) DailyBonusFriend.Evaluate(Expression.Arg.Make("L", friend.level),
                                                  Expression.Arg.Make("K", (int) dailyItem.Count));
        return new Bonus(coins, gems);
    }

    /// <summary>
    /// Zero-based streak index, kept below DailyBonus.Length whenever a date change is handled.
    /// </summary>
    public int InARow { get; private set; }

    public bool IsCollected {
        get { return isCollected; }
        private set { isCollected = value; }
    }

    /// <summary>
    /// When saving on a new date, the collected flag is cleared and the streak advances before "cl"
    /// and "row" are written.
    /// </summary>
    public JsonObject Serialize(Player arg1) {
        JsonObject data = new JsonObject();
        if (Player.Current.IsDateChangedNow) {
            IsCollected = false;
            InARow = Player.Current.IsDaily ? InARow + 1 : 0;
            if (InARow >= DailyBonus.Length)
                InARow = 0;
        }
        data["cl"] = IsCollected;
        data["row"] = InARow;
        return data;
    }

    /// <summary>
    /// Reads the saved row and applies the same advance on a date change. The saved collected flag
    /// counts only when the date is unchanged, so the reward becomes available again on a new day.
    /// </summary>
    public void Deserialize(Player arg1, JsonObject _data) {
        InARow = JSONHelper.Get<int>(_data, "row");
        if (Player.Current.IsDateChanged) {
            InARow = Player.Current.IsDaily ? InARow + 1 : 0;
            if (InARow >= DailyBonus.Length)
                InARow = 0;
        }

        isCollected = !Player.Current.IsDateChanged && JSONHelper.Get(_data, "cl", false);
    }

    /// <summary>
    /// The flag is set before paying, so both currencies are added once per streak day.
    /// </summary>
    public void CollectAll() {
        if (IsCollected) return;
        IsCollected = true;
        Bonus bonus = DailyBonusFind(InARow);
        Player.Current.Items.AddItem(Player.Current.Items.Coins.id, bonus.Coins, gameObject,
            ProcessMethod.ByCoins, DisplayType.Normal);
        Player.Current.Items.AddItem(Player.Current.Items.Gems.id, bonus.Gems, gameObject, ProcessMethod.ByCoins,
            DisplayType.Normal);
    }

    void OnEnable() {
        OnOpen();
    }
}
