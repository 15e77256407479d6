/*
 * Runs a delivery building and its car for the current player's car quests. Awake subscribes to
 * item and level-up events and sizes the order-line and mark arrays from MaxCarQuestCount. It also
 * fills the enabled quest names and calls Init, which spawns the car and order lines and fetches
 * the job queue data once the station is repaired. StartQuest queues a job and sends the car to
 * InitPosition, and chained OnStop handlers bring it back to DeliveryPosition, where the reward
 * can be collected. Tapping the car opens unlock, reward, repair, progress or quest-list UI
 * depending on quest state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using UnityEngine;

[RequireComponent(typeof(ComponentJobQueue))]
public class DeliveryStation : MonoBehaviour
{
    [SerializeField] private Animator animator;
    [SerializeField] private GameObject orderLinePrefab;
    [SerializeField] private GameObject markPrefab;
    [SerializeField] public TownUnit car;
    /// <summary>
    /// One order line per quest slot, indexed like CarQuests; the array holds MaxCarQuestCount
    /// slots, and slots past the current quest count stay null.
    /// </summary>
    private GameObject[] OrderLines;
    /// <summary>
    /// Ready markers parallel to OrderLines: CheckQuestReady shows Marks[i] for the i-th entry of
    /// CarQuests.
    /// </summary>
    private GameObject[] Marks;
    /// <summary>
    /// Speed each trip starts with in StartCar; SpeedUp raises it to 20 until the next trip.
    /// </summary>
    private int defaultSpeed = 3;
    private int maxQuestCount;

    public Vector3 InitPosition;
    public Vector3 DeliveryPosition;

    /// <summary>
    /// Reading this can change player state: an empty list is replaced and refilled by
    /// RefreshCarQuests before it is returned.
    /// </summary>
    public List<CarQuestInfo> CarQuests
    {
        get
        {
            if (Player.Current.Quests.CarQuests.Count < 1)
            {
				Player.Current.Quests.CarQuests = new List<CarQuestInfo>();
				Player.Current.Quests.RefreshCarQuests();
            }
            return Player.Current.Quests.CarQuests;
        }
    }

    /// <summary>
    /// Set when the car returns with a quest, or when GetBackCar's move throws; while set, OnTap
    /// collects the reward instead of opening any window, and TakeCarReward clears it.
    /// </summary>
    private bool canTakeReward;

    /// <summary>
    /// Assigned only by Init on a repaired station; StartQuest, OnTap and GetBackCar read it.
    /// </summary>
    ComponentJobQueueData jobs;
    EntityBase deliveryEntity;
    
    /// <summary>
    /// Each Awake overwrites this with the newest station.
    /// </summary>
    public static DeliveryStation Instance;

    public void Awake()
    {
        Instance = this;
        var entityView = transform.GetComponent<EntityView>();
        if (entityView != null)
        {
            deliveryEntity = entityView.Entity;
        }
        // Both subscriptions are removed in OnDestroy.
        Player.Current.Items.ItemsUpdatedEvent += OnItemsUpdated;

        Player.OnLevelUp += OnLevelUp;
        maxQuestCount = Player.Current.Quests.MaxCarQuestCount;
        OrderLines = new GameObject[maxQuestCount];
        Marks = new GameObject[maxQuestCount];

        // The pool is rebuilt from the localized keys "quest_name1" to "quest_nameN", with N =
        // DeliveryQuestNamesCount; TakeCarReward later returns a finished quest's name to it.
        Player.Current.Quests.EnabledNames = new List<string>();

        for (int i = 1; i <= Player.Current.Quests.DeliveryQuestNamesCount; ++i)
        {
            Player.Current.Quests.EnabledNames.Add(Language.Get("quest_name" + i));
        }

        Init();
    }

    void OnLevelUp(Player obj)
    {
        UpdateQuestCount();
    }

    /// <summary>
    /// Item changes can make quests ready, so marks are refreshed, but only while the active player
    /// is the current one.
    /// </summary>
    void OnItemsUpdated(int pId, int pCount)
    {
        if (Player.Active.IsCurrent())
        {
            CheckQuestReady();
        }
    }

    public void Init()
    {
        bool repaired = Player.Current.Quests.DeliveryRepaired;
        // A broken station plays "sloman" and a repaired one "off"; CheckQuestReady later switches
        // between "on" and "off".
        animator.CrossFade(repaired ? "off" : "sloman", 0);

        if (repaired)
        {
            if (Player.Active.IsCurrent())
                InitCar();
            RefreshOrderLines();
            jobs = deliveryEntity.GetData<ComponentJobQueueData>();
        }
    }

    /// <summary>
    /// Places one order line and one hidden mark per current quest under ScalingRoot, each shifted
    /// i steps of (0.085, -0.242, 0.075) from its prefab's position; for example, i = 2 sits 0.17
    /// right, 0.484 lower and 0.15 further in z.
    /// </summary>
    void RefreshOrderLines()
    {
        for (int i = 0; i < Player.Current.Quests.GetCarQuestsCount(); i++)
        {
            OrderLines[i] = Instantiate(orderLinePrefab);
            OrderLines[i].transform.SetParent(GetComponent<MapObject>().ScalingRoot.transform, false);
            OrderLines[i].transform.position = new Vector3(orderLinePrefab.transform.position.x + 0.085f * i, orderLinePrefab.transform.position.y - 0.242f * i, orderLinePrefab.transform.position.z + .075f * i);

            Marks[i] = Instantiate(markPrefab);
            Marks[i].transform.SetParent(GetComponent<MapObject>().ScalingRoot.transform, false);
            Marks[i].transform.position = new Vector3(markPrefab.transform.position.x + 0.085f * i, markPrefab.transform.position.y - 0.242f * i, markPrefab.transform.position.z + .075f * i);
            Marks[i].SetActive(false);

            OrderLines[i].SetActive(true);
        }
    }

    #region deliveryCar
    void InitCar()
    {
        // The field is overwritten with the spawned copy, so every later call works on the copy.
        car = Instantiate(car);
        car.transform.parent = transform;
        // The car starts 3 units back and 5 left of DeliveryPosition and drives in.
        car.transform.position = DeliveryPosition + Vector3.back * 3 + Vector3.left * 5;
        car.gameObject.SetActive(true);

        GameCamera.OnClick += CarClick_OnClick;

        var carUnit = car.GetComponent<TownUnit>();
        carUnit.appearance.Reverted = true;
        carUnit.appearance.PlayAppearance();

        // If a quest was already running, arrival is handled as a return with reward; otherwise it
        // counts as an empty return.
        if (Player.Current.Quests.ActiveCarQuest != null)
        {
            car.OnStop += OnGetBack;
        }
        else
        {
            car.OnStop += OnGetBackEmpty;
        }

        car.Move(DeliveryPosition);
    }

    void CarClick_OnClick(Transform obj)
    {
        if (obj == car.Trans)
        {
            OnTap();
        }
    }

    /// <summary>
    /// Checks run in priority order: not own town or no car; car locked (shows the unlock level);
    /// reward pending; station broken (repair window); quest underway (floating text, plus the
    /// progress window if a job runs). Only after all of these does the quest list open.
    /// </summary>
    public void OnTap()
    {
        if (!Player.Active.IsCurrent() || car == null)
        {
            return;
        }

        if (!Player.Current.Quests.CarUnlocked)
        {
            SoaringText.instance.Init(Player.Current.Quests.CarUnlockedLevel);
            return;
        }

        if (canTakeReward)
        {
            TakeCarReward();
            return;
        }

        if (!Player.Current.Quests.DeliveryRepaired)
        {
            UIRepairDelivery.Show(Player.Current.Quests.DeliveryRepairItems, () => Player.Current.Quests.TryRepairDelivery(false));
            return;
        }

        if (Player.Current.Quests.ActiveCarQuest != null)
        {
            SoaringText.instance.Init(Language.Get("car_onway"));

            if (jobs.GetCurrentJob() != null)
            {
                WindowBase.Open<UIProgressDelivery>().Open(deliveryEntity);
            }

            return;
        }
        GUIManager.Instance.GetWindow<UICarQuests>().Open();
    }

    public void SpeedUp()
    {
        car.Speed = 20f;
        SetSpeedUpMoveAnimations();
    }

    /// <summary>
    /// The car is reset with InitManual, placed at InitPosition and driven to DeliveryPosition;
    /// OnGetBackEmpty then plays the empty-return animation.
    /// </summary>
    public void StartStation()
    {
        Init();
        car.InitManual();
        car.gameObject.SetActive(true);
        car.transform.position = InitPosition;

        car.Move(DeliveryPosition);

        car.OnStop += OnGetBackEmpty;
    }

    /// <summary>
    /// When the allowed quest count grows past CarQuests, new quests fill the gap; for example, 3
    /// quests and an allowed count of 4 add one quest at index 3 and show its order line if one
    /// exists.
    /// </summary>
    void UpdateQuestCount()
    {
        if (!Player.Current.Quests.DeliveryRepaired)
        {
            return;
        }
        if (Player.Current.Quests.GetCarQuestsCount() > CarQuests.Count)
        {
            for (int i = CarQuests.Count; i < Player.Current.Quests.GetCarQuestsCount(); i++)
            {
                CarQuests.Add(Player.Current.Quests.GenerateCarQuestInfo(false));

                if (OrderLines[i] != null)
                    OrderLines[i].SetActive(true);
            }
        }

        CheckQuestReady();
    }

    /// <summary>
    /// Every mark is hidden first; then the i-th mark is shown for each quest that is ready and not
    /// listed in DeletedCarQuestsManager. The station plays "on" if any such quest exists, else
    /// "off".
    /// </summary>
    public void CheckQuestReady()
    {
        if (!Player.Current.Quests.DeliveryRepaired)
        {
            return;
        }

        foreach (var mark in Marks)
        {
            if (mark != null)
                mark.SetActive(false);
        }

        int counter = 0;
        bool needToOpen = false;
        foreach (CarQuestInfo carQuest in CarQuests)
        {
            if (carQuest != null && carQuest.IsReady() && !Player.Current.Quests.DeletedCarQuestsManager.Keys.ToList().Contains(q => q.Number == carQuest.Number))
            {
                needToOpen = true;
                if (markPrefab != null && counter < Marks.Length && Marks[counter] != null)
                {
                    Marks[counter].SetActive(true);
                }
            }
            else
            {
                if (counter < Marks.Length && Marks[counter] != null)
                {
                    Marks[counter].SetActive(false);
                }
            }
            // counter advances for every entry, null ones included, so mark positions match
            // CarQuests positions.
            counter++;
        }

        if (animator != null)
        {
            if (needToOpen)
                animator.CrossFade("on", 0);
            else
                animator.CrossFadeInFixedTime("off", 0);
        }
    }

    /// <summary>
    /// Pays the active quest's coins and experience, returns its name to EnabledNames and clears
    /// it; the car state, the flag reset and EndCarQuest happen even with no active quest.
    /// </summary>
    public void TakeCarReward()
    {
        if (Player.Current.Quests.ActiveCarQuest != null)
        {
            Player.Current.Items.AddItems(new List<Item> { new Item(Player.Current.Items.Coins.id, Player.Current.Quests.ActiveCarQuest.GetCoinReward()) });
            Player.Current.Items.AddItems(new List<Item> { new Item(Player.Current.Items.Experience.id, Player.Current.Quests.ActiveCarQuest.GetExpReward()) });

            Player.Current.Quests.EnabledNames.Add(Player.Current.Quests.ActiveCarQuest.Name);
            Player.Current.Quests.ActiveCarQuest = null;
        }

        car.GetComponent<UnitAppearance2DMechCar>().TriggerState("stoit_vp_on");
        canTakeReward = false;
        Player.Current.Quests.EndCarQuest();
    }
    #endregion

    void OnDestroy()
    {
        Player.Current.Items.ItemsUpdatedEvent -= OnItemsUpdated;
        Player.OnLevelUp -= OnLevelUp;
        GameCamera.OnClick -= CarClick_OnClick;
        // A closed station's car is the hidden one that InitCar copies, which never woke.
        if (car.gameObject.activeSelf)
            car.Stop();
    }

    public void StartQuest()
    {
        // Queues a job with argument 45 on the station's job data, then starts the departure.
        jobs.AddJob(45);
        StartCoroutine(StartCar());
    }

    #region moving
    /// <summary>
    /// Departure runs at normal speed with the empty move animations: "off_vp", one second,
    /// "stoit_vp", one second, then the drive to InitPosition. OnGetDestination is hooked before
    /// the waits so it catches that move's stop.
    /// </summary>
    IEnumerator StartCar()
    {
        car.Speed = defaultSpeed;
        SetMoveAnimation(false);
        ChangeAutoState("off_vp");

        car.OnStop += OnGetDestination;
        yield return new WaitForSeconds(1f);

        ChangeAutoState("stoit_vp");
        yield return new WaitForSeconds(1f);

        car.Move(InitPosition);
    }

    /// <summary>
    /// The parameter shadows the field, hence this.car below. A stop more than one unit short of
    /// InitPosition resends the car, and only a real arrival unhooks this and starts the way back.
    /// </summary>
    public void OnGetDestination(Unit car)
    {
        if (!CheckCarPosition(InitPosition))
        {
            car.Move(InitPosition);
            return;
        }
        this.car.OnStop -= OnGetDestination;
        
        GetBackCar();
    }

    /// <summary>
    /// Loaded move animations are used only while a job remains. If the job check or the move
    /// throws, the car is snapped to DeliveryPosition and the reward becomes collectable without
    /// OnGetBack being hooked.
    /// </summary>
    public void GetBackCar()
    {
        car.GetComponent<TownUnit>().OnEnabled -= GetBackCar;
        car.InitManual();
        try
        {
            if (jobs.GotJob())
                SetMoveAnimation(true);

            car.Move(DeliveryPosition);
        }
        catch
        {
            canTakeReward = true;
            car.transform.position = DeliveryPosition;
            return;
        }
        car.OnStop += OnGetBack;
    }

    void OnGetBackEmpty(Unit car)
    {
        if (!CheckCarPosition(DeliveryPosition))
        {
            car.Move(DeliveryPosition);
            return;
        }
        // Stops any running departure or animation coroutine before the return animation starts.
        StopAllCoroutines();
        StartCoroutine(PlayCarBackEmptyAnimation());
        this.car.OnStop -= OnGetBackEmpty;
    }

    void OnGetBack(Unit car)
    {
        if (!CheckCarPosition(DeliveryPosition))
        {
            car.Move(DeliveryPosition);
            return;
        }
        // Arrival with a quest makes the reward collectable, starts the gold handover animation
        // and beeps.
        canTakeReward = true;
        StopAllCoroutines();
        StartCoroutine(PlayCarBackAnimation());
        this.car.OnStop -= OnGetBack;
        AudioController.Play("beep", transform);
    }

    /// <summary>
    /// A distance under 1 unit counts as arrived.
    /// </summary>
    bool CheckCarPosition(Vector3 position)
    {
        return Vector3.Distance(car.transform.position, position) < 1f;
    }

    IEnumerator PlayCarBackEmptyAnimation()
    {
        ChangeAutoState("on_vp");
        yield return new WaitForSeconds(1);

            ChangeAutoState("stoit_vp_on");
    }

    IEnumerator PlayCarBackAnimation()
    {        
        ChangeAutoState("otdaet_zoloto_p");
        yield return new WaitForSeconds(2);

        // Skipped if the reward was taken during the two-second animation, since TakeCarReward
        // already set "stoit_vp_on".
        if (canTakeReward)
        {
            ChangeAutoState("stoit_zoloto_p");            
        }
    }

    void ChangeAutoState(string stateName)
    {
        car.GetComponent<UnitAppearance2DMechCar>().TriggerState(stateName);
    }

    /// <summary>
    /// Chooses the loaded or empty forward and back move animation names on the car's appearance.
    /// </summary>
    void SetMoveAnimation(bool haveReward)
    {
        if (haveReward)
        {
            car.GetComponent<UnitAppearance2DMechCar>().AnimFwdMove = "edet_vl_full"; ;
            car.GetComponent<UnitAppearance2DMechCar>().AnimBackMove = "edet_vp_full";
        }
        else
        {
            car.GetComponent<UnitAppearance2DMechCar>().AnimFwdMove = "edet_vl";
            car.GetComponent<UnitAppearance2DMechCar>().AnimBackMove = "edet_vp";
        }
    }

    void SetSpeedUpMoveAnimations()
    {
        car.GetComponent<UnitAppearance2DMechCar>().AnimFwdMove = "mchit_l"; ;
        car.GetComponent<UnitAppearance2DMechCar>().AnimBackMove = "mchit_p";
    }

    /// <summary>
    /// True while a quest is active, and also during a move with no quest, such as the first empty
    /// drive in.
    /// </summary>
    internal bool CarOnWay()
    {
        return Player.Current.Quests.ActiveCarQuest != null || car.IsMoving;
    }
    #endregion
}
