/*
 * Customer quest window: Show opens it, and Init fills it from an EntityCustomer with one
 * draggable ingredient per quest task, an optional time limit and an animated copy of the
 * customer's model. While the window is open it listens for ingredient drags; ending a drag that
 * moved pays for the collected needs, and completing the quest closes the window. Model copies are
 * cached in allMobs and reused across openings, and a coroutine keeps replaying their animations.
 */
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;
using Item = Mimenia.SDK.Items.Item;

public class UIShopInTouristZoneInterface : WindowBase
{
    [SerializeField]
    private Text timeText;
    [SerializeField]
    private GroupLayoutPool taskItems;
    [SerializeField]
    private Image mobImage;
    [SerializeField]
    private GameObject myPrefab;
    [SerializeField]
    private Animator arrowAnimator;

    /// <summary>
    /// Animator child objects of every customer model instantiated so far; their parents are the
    /// objects that get shown and hidden.
    /// </summary>
    List<GameObject> allMobs = new List<GameObject>();

    public float animDelay = 8f;

    private EntityCustomer entityCustomer;

    private List<Item> needs;

    private Vector2 startPosition;
   

    protected override void Awake()
    {
        base.Awake();
    }

    private void CancelQuest()
    {
        if (entityCustomer.TryRejectQuest())
        {
            Close();
        }
    }

    private void WaitQuest()
    {
        Close();
    }

    public override void OnOpen()
    {
        UIEventManager.onReciepeDragStart += ReciepeDragStart;
        UIEventManager.onReciepeDragEnd += ReciepeDragEnd;
    }

    void ReciepeDragStart(int itemId)
    {
        startPosition = Input.mousePosition;
    }

    void ReciepeDragEnd()
    {
        // Any movement counts as a drag, so a press and release on the same pixel does not pay.
        if (Vector2.Distance(startPosition, Input.mousePosition) > 0f)
        {
            OnRecieptEnter();
        }
    }

    void OnRecieptEnter()
    {
        // needs holds the list most recently reported by the drag items; CompleteQuest is passed
        // as the first callback.
        Payment.Pay(needs, CompleteQuest, null, null, "Quest: Tourist");
    }

    void CompleteQuest()
    {
        if (entityCustomer.TryCompleteQuest())
        {
            Close();
        }
    }

    /// <summary>
    /// Unsubscribing here pairs with OnOpen so handlers do not pile up across openings; stopping
    /// coroutines ends the animation loop.
    /// </summary>
    public override void OnClose()
    {
        UIEventManager.onReciepeDragStart -= ReciepeDragStart;
        UIEventManager.onReciepeDragEnd -= ReciepeDragEnd;

        HideMobsPrefabs();
        StopAllCoroutines();
    }

    public override bool Open(Mimenia.SDK.Entities.EntityBase _entity)
    {
        Show((EntityCustomer)_entity);
        return IsOpened;
    }

    public static void Show(EntityCustomer entity)
    {
        var instance = GUIManager.Instance.GetWindow<UIShopInTouristZoneInterface>();
        instance.Open();
        // Init runs only if Open actually opened the window.
        if (instance.IsOpened)
            instance.Init(entity);
    }

    IEnumerator InitTask(IList<QuestTask> tasks)
    {
        needs = new List<Item>();

        foreach (var task in tasks)
        {
            taskItems.getElement().GetComponentInChildren<DragItemPrefab>().Init((Item)task, (needs) => { this.needs = needs; Debug.Log(needs.Count); });
        }

        yield return null;
    }

    void HideMobsPrefabs()
    {
        foreach (GameObject mob in allMobs)
        {
            mob.transform.parent.gameObject.SetActive(false);
        }
    }

    void ShowMobsPrefab(GameObject prefab)
    {
        HideMobsPrefabs();

        foreach (GameObject mob in allMobs)
        {
            // Cached copies are matched by substring: the prefab name must contain the name of the
            // Animator child.
            if (prefab.name.Contains(mob.name))
            {
                // Есть такой уже
                mob.transform.parent.gameObject.SetActive(true);
                StartAnim(mob.GetComponent<Animator>());
                return;
            }
        }

        // Такого еще нет
        SetMobsPrefab(prefab);
    }

    void SetMobsPrefab(GameObject prefab)
    {
        GameObject mobCopy = Instantiate(prefab);
        mobCopy.GetComponent<Billboard>().enabled = false;
        mobCopy.GetComponent<UnitAppearance>().enabled = false;

        SpriteRenderer[] spriteRenderers = mobCopy.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer spriteRenderer in spriteRenderers)
        {
            // Moves the sprites onto Unity's built-in UI layer (5).
            spriteRenderer.gameObject.layer = 5;
        }

        GameObject animatorObject = mobCopy.GetComponentInChildren<Animator>().gameObject;
        allMobs.Add(animatorObject);

        mobCopy.transform.SetParent(myPrefab.transform);

        mobCopy.transform.localPosition = Vector3.zero;
        // Cancels the Animator child's own scale. For example, a child x-scale of 0.5 gives the
        // copy a scale of 2.
        mobCopy.transform.localScale = Vector3.one * (1f / animatorObject.transform.localScale.x);
        mobCopy.transform.rotation = new Quaternion(0f, 0f, 0f, 0f);

        StartAnim(animatorObject.GetComponent<Animator>());
    }

    void StartAnim(Animator anim)
    {
        anim.CrossFade("Hello", 0f);
        arrowAnimator.CrossFade("Start", 0f);
        // Stops any earlier loop so that only one UpdateAnimation runs, driving the current model.
        StopAllCoroutines();
        StartCoroutine(UpdateAnimation(anim));
    }

    IEnumerator UpdateAnimation(Animator myAnimator)
    {
        while (true)
        {
            yield return new WaitForSeconds(animDelay);

            // Random.Range with ints excludes the upper bound, so every animDelay seconds this
            // picks Hello or Wait with equal odds.
            string nextState = Random.Range(0, 2) == 0 ? "Hello" : "Wait";
            myAnimator.CrossFade(nextState, 0f);
            arrowAnimator.CrossFade("Start", 0f);
        }
    }

    private void Init(EntityCustomer entity)
    {
        entityCustomer = entity;

        StopAllCoroutines();

        // InitTask does all its work before its single yield, so the StopAllCoroutines in
        // StartAnim later in this method does not cut the ingredient list short.
        StartCoroutine(InitTask(entityCustomer.Quest.tasks));

        
        if (entityCustomer.Quest.time > 0)
        {
            timeText.text = Clocks.SecToTime(entityCustomer.Quest.time);
            timeText.gameObject.SetActive(true);
        }
        else
        {
            timeText.gameObject.SetActive(false);
        }        

        ShowMobsPrefab(entity.EntityData.prefab);
    }
}
