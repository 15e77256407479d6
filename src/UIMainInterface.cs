/*
 * Drives the main HUD: the resource counters, the population indicator, the shop badge for new
 * items, the city name, and the house buttons shown while a building is dragged. Awake registers
 * the instance as the static MainInterface, wires the buttons and subscribes to player, item,
 * level and population events. Init runs after the current player loads; it fills the counters and
 * hooks the camera drag events. Popups such as level-up, daily bonus and vote are queued through
 * WaitCloseAllWindows, which holds an action until no window, tutorial or camera restriction
 * remains.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Prime31;

public class UIMainInterface : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest instance to wake; HousesButton, PeopleTween and
    /// NeedPeopleMessages reach the interface through it.
    /// </summary>
    public static UIMainInterface MainInterface = null;

    [SerializeField]
    private UIItemCountSlider expSlider;

    [SerializeField]
    private Text peopleCount;
    [SerializeField]
    private PeopleIndicator tweenColor;
    [SerializeField]
    private Image peopleAttentionImage;
    [SerializeField]
    private Image peopleImage;

    [SerializeField]
    private Button peopleButton;
    [SerializeField]
    private Button settingsButton;

    public Sprite[] sprites = new Sprite[2];
    //0 is current world
    //1 is other words
    [SerializeField]
    private Button shopButton;
    public Image ShopImage;

    [SerializeField]
    private Button friendsButton;

    [SerializeField]
    private Button freeCrystallButton;
    [SerializeField]
    private Button addCrystalButton;
    [SerializeField]
    private Text crystalCountText;
    [SerializeField]
    private Text coinsCountText;
    [SerializeField]
    private Text itemsCountText;

    #region NEW_IN_SHOP_COUNT
    [SerializeField]
    Text newItemsInShopCountText;
    #endregion

    [SerializeField]
    private Text cityNameText;

    [SerializeField]
    private Button renameCityButton;

    [SerializeField]
    private GameObject houseButtonPanel;
    [HideInInspector]
    public Transform draggedObject;
    [HideInInspector]
    public Vector3 startPosition;

    public Canvas myCanvas
    {
        get
        {
            return GetComponentInParent<Canvas>();
        }
    }

    void Init()
    {
        expSlider.Init();
        Population_OnValuesGlobalChanged();
        crystalCountText.text = Player.Current.Items.Gems.Count.ToString();
        coinsCountText.text = Player.Current.Items.Coins.Count.ToString();
        itemsCountText.text = Player.Current.Items.Goods.Count.ToString();

        GameCamera.instance.OnDragStart += OnDragStart;
        GameCamera.instance.onDragEnd += OnDragEnd;

        SetCountOfNewInShop();

        ShowDaily();
    }

    /// <summary>
    /// Both flags are saved and loaded with player data under the keys v and l by Serialize and
    /// Deserialize.
    /// </summary>
    static bool _isVote;
    static bool _isLevelShow;
    /// <summary>
    /// True while any WaitCloseAllWindows is waiting; ShowVoteInterface does nothing during that
    /// time.
    /// </summary>
    bool wait;
    void ItemUpdate(int pId, int pCount)
    {
        // A negative count refreshes the gem, coin and goods counters; any other count tries
        // ShowVote, but only while its level gate has not yet been passed.
        if (pCount < 0)
        {
            crystalCountText.text = Player.Current.Items.Gems.Count.ToString();
            coinsCountText.text = Player.Current.Items.Coins.Count.ToString();
            itemsCountText.text = Player.Current.Items.Goods.Count.ToString();
        }
        else
        {
            if (!_isLevelShow)
                ShowVote();
        }
    }

    public void ShowHouseButton(bool show = true)
    {
        // The shop button and the house panel swap places: showing one hides the other.
        shopButton.gameObject.SetActive(!show);
        houseButtonPanel.SetActive(show);
    }

    void OnDragEnd()
    {
        // A drag released over a HousesButton is left to that button, whose own PointerUp hides
        // the panel.
        if (HousesButton.imWork)
            return;

        ShowHouseButton(false);
    }

    public IEnumerator ResetObject(bool setStartPos = false)
    {
        // Waits one frame, then, if asked, puts the dragged object back at the position where its
        // drag started.
        yield return null;

        if (setStartPos)
        {
            draggedObject.position = startPosition;

            // Each map object whose name matches the dragged object re-applies its bounding box to
            // the navigation area; then fences are rebuilt and the object is deselected.
            foreach (MapObject mapObj in MapObject.objectList)
            {
                if (mapObj.transform.name == draggedObject.name)
                {
                    Map.ApplyNavArea(mapObj.BoundingBox, mapObj, true);
                }
            }

            Mimenia.SDK.Fences.HouseFenceBuilder.Instance.ReBuild(-1);

            Map.instance.DeselectCurrentMapObject(draggedObject);
        }

        draggedObject = null;
    }

    void OnDragStart(Transform draggedObject)
    {
        if (draggedObject == null)
            return;
        EntityView view = draggedObject.GetComponent<EntityView>();
        if (view == null)
            return;

        //OH Builder
        if (view.Entity as EntityBuilder)
            return;

        // Builders and entities in the Other category are not tracked as dragged objects.
        if (view.Entity.EntityData.Category == EntityCategory.Other)
            return;

        this.draggedObject = draggedObject;
        this.startPosition = this.draggedObject.position;

        // Roads are still stored as the dragged object but do not bring up the house panel.
        if (view.Entity.EntityData.Category != EntityCategory.Road)
            ShowHouseButton();
    }

    #region NEW_IN_SHOP_COUNT

    private void PlayerOnOnActiveChanged(Player player)
    {
        SetCountOfNewInShop(); // Для нового игрока поменять число новых объектов

        // sprites[0] is used when viewing the player's own world, sprites[1] when visiting
        // another.
        ShopImage.sprite = player.IsCurrent() ? sprites[0] : sprites[1];
    }

    #endregion

    void OpenSettings()
    {
        UISettingsInterface.Show();
    }

    void OpenShop()
    {
        if (Player.Active.IsCurrent())
            ShopWindow.Show();
        else
            Players.ReturnHome();
    }

    void OpenFriends()
    {
        UIFriendsInterface.Show();
    }

    void BuyDiamonds()
    {
        UIBank.ShowGem("Simple Buy");
    }

    void FreeCrystal()
    {
        TapjoyMimenia.ShowOffer();
    }
    void Awake()
    {
        UIMainInterface.MainInterface = this;

        settingsButton.onClick.AddListener(OpenSettings);
        shopButton.onClick.AddListener(OpenShop);
        friendsButton.onClick.AddListener(OpenFriends);
        addCrystalButton.onClick.AddListener(BuyDiamonds);
        freeCrystallButton.onClick.AddListener(FreeCrystal);		

        peopleButton.onClick.AddListener(delegate()
        {
            // At or above the limit the cap variant of NeedPeopleMessages opens; otherwise the
            // hint window opens.
            if (Player.Current.Population.Value >= Player.Current.Population.Limit)
            {
                NeedPeopleMessages.Instance.Show(true);
            }
            else
            {
                GUIManager.Instance.OpenWindow<UIHintInterface>();
            }
        });

        Player.Current.Items.ItemsUpdatedEvent += ItemUpdate;
        PlayerExperience.LevelUpEvent += OpenLevelUpWindow;

        #region NEW_IN_SHOP_COUNT
        Player.NewBuildingListUpdate += SetCountOfNewInShop;
        Player.OnActiveChanged += PlayerOnOnActiveChanged;
        #endregion

        Population.OnValuesDown += SetPopulation;
        ShowHouseButton(false);

        CityBillboard.OnNameLoad += 
            delegate(string newName)
            {
                cityNameText.text = newName;
            };

        renameCityButton.onClick.AddListener(BillboardInterface.Show);

        PlayerData.SerializationSubscribe<JsonObject>(
            "vote",
            Serialize,
            Deserialize
        );
    }

    void SetPopulation(int lost)
    {
        // A zero loss is ignored; any other value flashes the people indicator in the bad colour.
        if (lost == 0)
            return;
        tweenColor.StartTween(ItemPrefab.BadColor);
    }

    public void Population_OnValuesGlobalChanged()
    {
        peopleCount.text = Player.Current.Population.Value.ToString();

        int peopleCountValue = Player.Current.Population.Value;
        int peopleLimitValue = Player.Current.Population.Limit;

        // Warns when free room is under a tenth of the limit, using integer division: with a limit
        // of 50 the threshold is 5, so 46 people (4 free) warn and 45 do not, and a limit below 10
        // never warns.
        if (peopleLimitValue - peopleCountValue < peopleLimitValue / 10)
        {
            peopleAttentionImage.enabled = true;
            peopleCount.color = ItemPrefab.BadColor;
            peopleImage.sprite = ShopWindow.GetPriceSprite(SpritesEnum.MaxPeople);
        }
        else
        {

            peopleAttentionImage.enabled = false;
            peopleCount.color = Color.white;
            peopleImage.sprite = ShopWindow.GetPriceSprite(SpritesEnum.People);
        }
    }

    #region NEW_IN_SHOP_COUNT

    private void SetCountOfNewInShop()
    {
        if (!Player.Active.IsCurrent()) // На карте гостей скрываем
        {
            newItemsInShopCountText.transform.parent.gameObject.SetActive(false);
            return;
        }

        int count = ShopWindow.instance.GetCountOfNew();
        newItemsInShopCountText.transform.parent.gameObject.SetActive(count > 0);
        if (count > 0)
            newItemsInShopCountText.text = count.ToString();
    }

    #endregion

    void OpenLevelUpWindow()
    {
        StartCoroutine(WaitCloseAllWindows(
            delegate()
            {
                UILevelUpInterface.Show();
            }));
    }

    public void WaitCloseWindows(Action action, float waitTime = 0f)
    {
        StartCoroutine(WaitCloseAllWindows(action, waitTime));
    }

    public IEnumerator WaitCloseAllWindows(Action action,float waitTime = 0f)
    {
        wait = true;

        // The optional delay runs first; then the loop checks each frame until no window or
        // tutorial is open and the camera has no restrictions.
        if (waitTime > 0f)
            yield return new WaitForSeconds(waitTime);

        while (GUIManager.Instance.AnyWindowsOpened() || UITutorialInterface.IsOpen() || GameCamera.GetRestrictions() != GameCamera.Restrictions.None)
            yield return null;

        wait = false;

        // wait is already false here, so an action that calls ShowVoteInterface is not blocked.
        action.Execute();
    }

    private void Deserialize(Player arg1, JsonObject _jsonObject)
    {
        _isVote = JSONHelper.Get<bool>(_jsonObject, "v", false);
        _isLevelShow = JSONHelper.Get<bool>(_jsonObject, "l", false);
    }

    private JsonObject Serialize(Player arg1)
    {
        JsonObject jsonObject = new JsonObject();

        jsonObject["v"] = _isVote;
        jsonObject["l"] = _isLevelShow;

        return jsonObject;
    }

    public void ShowVoteInterface()
    {
        if (wait)
            return;
        WaitCloseWindows(delegate()
        {
            UIVoteInterface.Show(delegate()
            {
                _isVote = true;
            });
        });
    }

    public void ShowDaily()
    {

        // Players at level 4 or below get neither the daily bonus nor the vote prompt from here.
        if (Player.Current.level <= 4)
            return;
          
        if (UIDailyBonus.Instance.IsCollected)
        {
            ShowVote();
        }
        else
        {
            // An uncollected bonus opens the daily bonus window after at least two seconds, once
            // windows are clear.
            WaitCloseWindows(delegate()
                {
                    GUIManager.Instance.OpenWindow<UIDailyBonus>();
                }, 2f
            );
        }
    }

    public static void ShowVote()
    {
        // After a vote this never shows again. The first showing needs level 6 or more and at
        // least 10 experience; once that gate is passed and saved, later calls skip these checks.
        if (_isVote)
            return;

        if (!_isLevelShow)
        {
            if (Player.Current.level < 6)
                return;
            if (Player.Current.Items.Experience.Count < 10)
                return;
            _isLevelShow = true;
        }

        MainInterface.ShowVoteInterface();

    }

    void OnLoad(Player _player, bool _isFirstLoad)
    {
        PlayerOnOnActiveChanged(_player);
        // Init runs only on the current player's load, and each run adds the camera drag handlers
        // again.
        if (_player.IsCurrent())
            Init();
    }

    void OnEnable()
    {
        // Only the load handler follows the enabled state; the subscriptions made in Awake are not
        // removed here.
        Player.OnAfterLoaded += OnLoad;
    }

    void OnDisable()
    {
        Player.OnAfterLoaded -= OnLoad;
    }
}
