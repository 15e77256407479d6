/*
 * Shows a citizen's quest in a window: the items it wants, its visible rewards, an optional time
 * limit and a copy of the citizen's prefab animated inside the window. Open or Show opens the
 * window and calls Init, which stops the citizen, fills task and reward rows through coroutines
 * and, after the rewards, shows the mob copy. A recipe drag that moves the pointer sends the
 * needed items to Payment.Pay, and a completed quest closes the window as a sale; closing without
 * a sale lets the citizen move again. Mob copies are instantiated once and reused while an
 * entity's name contains a copy's name.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;
using Clocks = Mimenia.SDK.Tools.Clocks;

public class UIMobsInterface : WindowBase
{
    #region Mob Appearance

    /// <summary>
    /// Контейнер для отображения текста внутри попа
    /// </summary>
    [SerializeField] 
    private Text timeText;

    [SerializeField]
    private GroupLayoutPool taskItems;

    [SerializeField]
    private GUIList rewardItems;


    [SerializeField]
    private GameObject mobParent;
    
    [SerializeField]
    private Animator arrowAnimator;

    [SerializeField]
    private Button showItemButton;

    [SerializeField]
    private float animDelay = 8f;
    #endregion

    private EntityCitizen _entityCustomer;
    /// <summary>
    /// Built in Init with one entry per quest task; OnRecieptEnter pays with it, and its first
    /// entry drives ShowItem.
    /// </summary>
    private List<Item> _needs;

    /// <summary>
    /// Reset on every open and set only when the quest completes, so OnClose restarts the citizen's
    /// movement only when there was no sale.
    /// </summary>
    private bool didSell;
    private Vector2 startPosition;

    #region Drag Base

    private void ReciepeDragStart(int itemId)
    {
        startPosition = Input.mousePosition;
    }

    private void ReciepeDragEnd()
    {
        // Any pointer movement between drag start and end counts as a drop; releasing at the exact
        // start point does nothing.
        if (Vector2.Distance(startPosition, Input.mousePosition) > 0)
            OnRecieptEnter();
            
    }

    #endregion

    #region Reciave

    private void OnRecieptEnter()
    {
        Payment.Pay(_needs, () =>
        {
            // TryCompleteQuest runs inside the payment callback; only a true result counts as a
            // sale and closes the window.
            if (_entityCustomer.TryCompleteQuest())
            {
                didSell = true;
                Close();
            }
            else
                didSell = false;

        }, null, gameObject, "Buy");
    }

    #endregion

    /// <summary>
    /// Instantiated mob copies kept across openings; OnClose only hides them.
    /// </summary>
    private List<GameObject> allMobs = new List<GameObject>();

    private void StartClickerAnim(GameObject clicker)
    {
        // Stops every coroutine on this window, so only the newly shown mob keeps an animation
        // loop.
        StopAllCoroutines();

        List<string> animStates = new List<string>();

        var unitAppearance = clicker.GetComponent<UnitAppearance>();
        if (unitAppearance != null)
            animStates = unitAppearance.IdleAnimationStates;

        var anim = clicker.GetComponent<Animator>() ?? clicker.GetComponentInChildren<Animator>();
        // StartAnim also calls StopAllCoroutines, so it runs before the spine loop is started; a
        // mob with both an Animator and a SkeletonAnimation gets both loops.
        if (anim != null)
            StartAnim(anim);

        var spine = clicker.GetComponent<SkeletonAnimation>();
        if (spine != null)
            StartCoroutine(UpdateClickerAnimation(spine, animStates));
    }

    private IEnumerator UpdateClickerAnimation(SkeletonAnimation spine, List<string> idleAnimationStates)
    {
        while (true)
        {
            // Shows a random idle state for 1.5 s, then stay_wait for animDelay seconds; integer
            // Random.Range never returns the list's Count.
            spine.AnimationName = idleAnimationStates[Random.Range(0, idleAnimationStates.Count)];
            yield return new WaitForSeconds(1.5f);
            spine.AnimationName = "stay_wait";

            yield return new WaitForSeconds(animDelay);
        }
    }

    private void HideMobsPrefabs()
    {
        foreach (var mob in allMobs)
        {
            mob.SetActive(false);
        }
    }

    private void ShowMobsPrefab(GameObject prefab)
    {
        HideMobsPrefabs();
        
        foreach (var mob in allMobs)
        {
            // Matches by substring: copies are named after the entity in SetMobsPrefab, so a later
            // citizen whose name contains that name reuses the copy.
            if (_entityCustomer.EntityData.name.Contains(mob.name))
            {
                mob.SetActive(true);
                StartClickerAnim(mob);

                return;
            }
        }

        SetMobsPrefab(prefab);
    }

    private void SetMobsPrefab(GameObject prefab)
    {
        var newMob = Instantiate(prefab);

        // Each of these components is disabled only when the copy has it, leaving the copy as a
        // display in the window.
        UnitAppearance unitAppearance = newMob.GetComponent<UnitAppearance>();
        if (unitAppearance != null)
            unitAppearance.enabled = false;

        Billboard billboard = newMob.GetComponent<Billboard>();
        if (billboard != null)
            billboard.enabled = false;

        YardUnit yardUnit = newMob.GetComponent<YardUnit>();
        if (yardUnit != null)
            yardUnit.enabled = false;

        var boxCollider = newMob.GetComponent<BoxCollider>();
        if (boxCollider != null)
            boxCollider.enabled = false;

        ClickerObject clicker = newMob.GetComponent<ClickerObject>();
        if (clicker != null)
            clicker.enabled = false;
        
        newMob.gameObject.layer = 5;
        newMob.name = _entityCustomer.EntityData.name;
        newMob.transform.SetParent(mobParent.transform);
        
        // Passing true includes inactive children; every transform is set to layer 5 because
        // changing a parent's layer does not change its children's.
        var allTransform = newMob.GetComponentsInChildren<Transform>(true);
        newMob.layer = 5;
        foreach (var transform in allTransform)
        {
            transform.gameObject.layer = 5;
        }

        SkeletonHandle handle = newMob.GetComponent<SkeletonHandle>();
        if (handle != null)
        {
            handle.Init(_entityCustomer, _entityCustomer.EntityData);
        }

        // The copy is deactivated while it is placed at the parent's origin with unit scale, then
        // activated again.
        newMob.SetActive(false);

        newMob.transform.SetParent(mobParent.transform);
        newMob.transform.localPosition = Vector3.zero;
        newMob.transform.localScale = Vector3.one;
        newMob.transform.rotation = new Quaternion(0, 0, 0, 0);

        newMob.SetActive(true);

        allMobs.Add(newMob);

        StartClickerAnim(newMob);
    }

    private void StartAnim(Animator anim)
    {
        // Plays stay_hello at once, then every animDelay seconds picks stay_hello or stay_wait,
        // since Random.Range(0, 2) returns 0 or 1.
        anim.CrossFade("stay_hello", 0);
        StopAllCoroutines();
        StartCoroutine(UpdateAnimation(anim));
    }

    private IEnumerator UpdateAnimation(Animator mobAnimator)
    {
        while (true)
        {
            yield return new WaitForSeconds(animDelay);
            
            var nextState = Random.Range(0, 2) == 0 ? "stay_hello" : "stay_wait";
            mobAnimator.CrossFade(nextState, 0);
        }
    }

    public void ShowMob(GameObject mobPrefab)
    {
        mobParent.SetActive(true);
        ShowMobsPrefab(mobPrefab);
    }

    /// <summary>
    /// Closes first, then uses the first needed item: the camera focuses on the nearest producer
    /// that is not a spawn zone, and with no producers at all the shop opens for the first producer
    /// type. If every producer is a spawn zone, nothing is shown.
    /// </summary>
    private void ShowItem()
    {
        Close();

        var item = _needs != null && _needs.Count > 0
            ? _needs[0]
            : null;
        
        var producers = item.GetProducers();
        if (producers.Count > 0)
        {
            var producerItems = new List<GameObject>();
            foreach (var producer in producers)
            {
                if (producer.Type != Extensions.ProducerType.SpawnZone)
                    producerItems.Add(producer.Object);
            }
            if (producerItems.Count > 0)
            {
                GameCamera.instance.ShowObject(GameCamera.instance.FindNearest(producerItems).transform, null);
            }
        }
        else
        {
            var types = item.GetProducerTypes();
            if (types.Count > 0)
            {
                ShopWindow.Show(types[0]);
            }
        }
    }
    
    #region WindowBase Methods
    public override void OnOpen()
    {
        didSell = false;
        
        // Added here and removed in OnClose, so drags are handled only while the window is open.
        UIEventManager.onReciepeDragStart += ReciepeDragStart;
        UIEventManager.onReciepeDragEnd += ReciepeDragEnd;

        showItemButton.onClick.AddListener(ShowItem);
    }

    public override void OnClose()
    {
        // Init stopped the citizen; without a sale it is sent moving again.
        if (_entityCustomer != null && !didSell)
            _entityCustomer.MoveStart();

        UIEventManager.onReciepeDragStart -= ReciepeDragStart;
        UIEventManager.onReciepeDragEnd -= ReciepeDragEnd;

        HideMobsPrefabs();

        showItemButton.onClick.RemoveAllListeners();
        StopAllCoroutines();
    }
    #endregion


    public static void Show(EntityCitizen entity)
    {
        var window = GUIManager.Instance.GetWindow<UIMobsInterface>();
        window.Open();
        // Init runs only if Open actually opened the window.
        if (window.IsOpened == true)
            window.Init(entity);
    }

    public override bool Open(EntityBase _entity)
    {
        // A citizen without a quest only plays its greeting; if the window does not open, the
        // citizen also greets and false is returned.
        var entity = _entity as EntityCitizen;
        if (entity == null || entity.Quest == null)
        {
            if (entity != null)
                entity.PlayHello();
            return false;
        }

        if (this.Open())
        {
            Init(entity);
            return true;
        }

        entity.PlayHello();
        return false;
    }

    /// <summary>
    /// The loop has no yield inside, so all rows are attached as soon as the coroutine starts.
    /// Produce tasks get a row that is left uninitialised, Procure gets the item and the citizen's
    /// prefab, and the three Complete kinds get an id with count text.
    /// </summary>
    IEnumerator InitTask(IList<QuestTask> tasks)
    {
        foreach (var task in tasks)
        {
            DragItemPrefab taskItem = taskItems.Attach().GetComponent<DragItemPrefab>();
            switch (task.Kind)
            {
                case QuestTask.QuestType.Produce:
                    break;
                case QuestTask.QuestType.Procure:
                    taskItem.Init((Item)task, _entityCustomer.EntityData.prefab);
                    break;
                case QuestTask.QuestType.CompleteXP:
                    taskItem.Init(task.itemID, task.itemCount.ToString());
                    break;
                case QuestTask.QuestType.CompleteCoins:
                    taskItem.Init(task.itemID, task.itemCount.ToString());
                    break;
                case QuestTask.QuestType.CompleteUniversal:
                    taskItem.Init(task.itemID, task.itemCount.ToString());
                    break;
            }
        }

        yield return null;
    }

    private void Init(EntityCitizen entity)
    {
        _entityCustomer = entity;
        // Each task is cast to Item, so _needs lines up one to one with the task list.
        _needs = entity.Quest.tasks.ConvertAll(task => (Item)task);

        // Ends loops from a previous Init, including the mob animation, before the rows are
        // refilled.
        StopAllCoroutines();
        taskItems.Clear();
        StartCoroutine(InitTask(_entityCustomer.Quest.tasks));

        // The time row is shown only for a positive time, formatted by Clocks.SecToTime.
        if (_entityCustomer.Quest.time > 0)
        {
            timeText.text = Clocks.SecToTime(_entityCustomer.Quest.time);
            timeText.gameObject.SetActive(true);
        }
        else
            timeText.gameObject.SetActive(false);

        StartCoroutine(InitReward(entity.Quest.rewards));

        // The citizen stays still while the window is open; OnClose restarts it unless a sale
        // happened.
        entity.MoveStop();
    }

    IEnumerator InitReward(IList<QuestReward> rewards)
    {
        // Hidden rewards are skipped and rows are packed with no gaps, so rewards that are
        // visible, hidden, visible fill rows 0 and 1.
        var counter = 0;
        rewardItems.Clear(0);
        foreach (var reward in rewards)
        {
            if (reward.visibility != QuestRewardVisibility.Hidden)
            {
                var rewardItem = rewardItems.getElement(counter).GetComponent<ItemPrefab>();
                rewardItem.Init(reward.itemID, reward.itemCount.ToString());
                counter++;
            }
        }

        yield return null;

        // Runs one frame after the rewards are filled, so the mob copy appears after the rows.
        ShowMob(_entityCustomer.EntityData.prefab);
    }
}
