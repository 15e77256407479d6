/*
 * Shows a clickable panel that announces a pending quest with an animated character. On
 * OnQuestPending it stores the quest and looks up a character prefab by the quest's giver image.
 * With a prefab it shows a copy of that mob inside the UI; otherwise it shows a bee or an ostrich
 * picked at random. The panel hides while windows are open or while another player is active, and
 * comes back only if panel.enabled is set, which the show methods set and HideAll clears. Each
 * show restarts a looping animation coroutine, and clicking the panel begins the pending quest.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIQuestNotification : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private Animator _beeAnimator;
    [SerializeField] private Animator _ostrichAnimator;
    [SerializeField] private Image panel;
    /// <summary>
    /// Set by ShowParrot and driven by the parrot animation loop.
    /// </summary>
    private Animator currentAnimator;
    public static UIQuestNotification Instance;
    public GameObject mobParent;
    public GameObject parrotParent;
    /// <summary>
    /// Seconds between repeats of each idle animation loop.
    /// </summary>
    [SerializeField] private float animDelay = 8f;
    QuestData quest;

    void Awake()
    {
        Instance = this;
        HideAll();
        CBQuestManager.OnQuestPending += CBQuestManager_OnQuestPending;
        GUIManager.OnWindowOpened += GUIManager_OnWindowOpened;
        GUIManager.OnWindowClosed += GUIManager_OnWindowClosed;
        Player.OnActiveChanged += PlayerOnOnActiveChanged;
    }

    /// <summary>
    /// Removes the static event handlers so a destroyed instance is no longer called.
    /// </summary>
    void OnDestroy()
    {
        CBQuestManager.OnQuestPending -= CBQuestManager_OnQuestPending;
        GUIManager.OnWindowOpened -= GUIManager_OnWindowOpened;
        GUIManager.OnWindowClosed -= GUIManager_OnWindowClosed;
        Player.OnActiveChanged -= PlayerOnOnActiveChanged;
    }

    private void PlayerOnOnActiveChanged(Player player)
    {
        if (player.IsCurrent())
            GUIManager_OnWindowClosed();
        else
            GUIManager_OnWindowOpened();
    }

    private void GUIManager_OnWindowClosed(WindowBase obj = null)
    {
        if (GUIManager.Instance.AnyWindowsOpened())
            return;
        // panel.enabled acts as the flag that a notification is pending, so closing windows does
        // not bring back a panel that HideAll already hid.
        if (panel.enabled && Player.Active.IsCurrent())
            panel.gameObject.SetActive(true);
    }
    private void GUIManager_OnWindowOpened(WindowBase obj = null)
    {
        panel.gameObject.SetActive(false);
    }

    private void CBQuestManager_OnQuestPending(QuestData pendingQuest)
    {
        // A null quest is ignored and the previously stored quest is kept.
        if (pendingQuest == null)
            return;
        quest = pendingQuest;
        var prefab = CharacterPrefabs.Instance.GetPrefab(quest.GiverImage);
        if (prefab == null)
            ShowParrot();
        else
            ShowMob(prefab);
    }

    public void ShowMob(GameObject mobPrefab)
    {
        panel.gameObject.SetActive(true);
        panel.enabled = true;
        // Stops any parrot or mob loop before the mob is shown.
        StopAllCoroutines();

        parrotParent.SetActive(false);
        mobParent.SetActive(true);
        
        ShowMobsPrefab(mobPrefab);
    }

    private List<GameObject> allMobs = new List<GameObject>();

    private void HideMobsPrefabs()
    {       
        foreach (var mob in allMobs)
        {
            mob.SetActive(false);
        }
    }
    
    /// <summary>
    /// Reuses a cached mob when either name contains the other, e.g. prefab "Fox_Quest" and cached
    /// "Fox"; the first match is shown and animated. Without a match a new copy is made.
    /// </summary>
    private void ShowMobsPrefab(GameObject prefab)
    {
        HideMobsPrefabs();
        foreach (var mob in allMobs)
        {
            if (prefab.name.Contains(mob.name) || mob.name.Contains(prefab.name))
            {
                mob.gameObject.SetActive(true);
                StartClickerAnim(mob);
                return;
            }
        }
        
        SetMobsPrefab(prefab);
    }

    /// <summary>
    /// Makes a UI copy of a world character. "(Clone)" is stripped so the name matching in
    /// ShowMobsPrefab works, and world behaviours, the collider and the clicker are disabled. The
    /// object and all its children move to layer 5, Unity's UI layer. The copy is placed at the
    /// parent's origin and scaled by 100.
    /// </summary>
    private void SetMobsPrefab(GameObject prefab)
    {
        var mob = Instantiate(prefab);
        
        mob.name = mob.name.Replace("(Clone)",string.Empty);
        
        allMobs.Add(mob);
        
        var mobAppearance = mob.GetComponent<UnitAppearance>();
        if (mobAppearance != null)
            mobAppearance.enabled = false;

        var billboard = mob.GetComponent<Billboard>();
        if (billboard != null)
            billboard.enabled = false;

        var yardUnit = mob.GetComponent<YardUnit>();
        if (yardUnit != null)
            yardUnit.enabled = false;

        var boxCollider = mob.GetComponent<BoxCollider>();
        if (boxCollider != null)
            boxCollider.enabled = false;

        var clicker = mob.GetComponent<ClickerObject>();
        if (clicker != null)
            clicker.enabled = false;
        mob.gameObject.layer = 5;
        mob.transform.SetParent(mobParent.transform);

       var children = mob.GetComponentsInChildren<Transform>(true);
        mob.layer = 5;
        foreach (var child in children)
        {
        child.gameObject.layer = 5;        
        }
        
        mob.SetActive(false);
        mob.transform.SetParent(mobParent.transform);
        mob.transform.localPosition = Vector3.zero;
        mob.transform.localScale = Vector3.one * 100f;
        mob.transform.rotation = new Quaternion(0, 0, 0, 0);

        mob.SetActive(true);
        allMobs.Add(mob);
        StartClickerAnim(mob);
        
    }

    /// <summary>
    /// Stops running loops, reads idle states from UnitAppearance if present, then starts an
    /// Animator loop and a Spine loop for whichever of them the object has; both run if it has
    /// both.
    /// </summary>
    private void StartClickerAnim(GameObject clicker)
    {
        StopAllCoroutines();
        
        List<string> idleAnimationStates = new List<string>();

        var mobAppearance = clicker.GetComponent<UnitAppearance>();
        if (mobAppearance != null)
            idleAnimationStates = mobAppearance.IdleAnimationStates;

        var animator = clicker.GetComponent<Animator>() ?? clicker.GetComponentInChildren<Animator>();
        if (animator != null)
            StartAnim(animator);

        var spine = clicker.GetComponent<SkeletonAnimation>();
        if (spine != null)
            StartCoroutine(UpdateClickerAnimation(spine, idleAnimationStates));
    }

    void StartAnim(Animator anim)
    {
        anim.CrossFade("Hello",0);
        // The hello state is cross-faded before coroutines are stopped and the repeat loop is
        // restarted.
        StopAllCoroutines();
        StartCoroutine(UpdateAnimation(anim));
    }

    System.Collections.IEnumerator UpdateAnimation(Animator mobAnimator)
    {
        while (true)
        {
            yield return new WaitForSeconds(animDelay);
            // Random.Range with integers excludes the upper bound, so each state has an even
            // chance.
            string nextState = Random.Range(0, 2) == 0 ? "Hello" : "Wait";
            mobAnimator.CrossFade(nextState,0f);
        }
    }

    System.Collections.IEnumerator UpdateClickerAnimation(SkeletonAnimation spine, List<string> idleAnimationStates)
    {
        while (true)
        { 
           
            // Plays a random idle state for 1.5 seconds, then "stay_wait" for animDelay seconds.
            spine.AnimationName = idleAnimationStates[Random.Range(0, idleAnimationStates.Count)];       
            yield return new WaitForSeconds(1.5f);
            spine.AnimationName = "stay_wait";
            yield return new WaitForSeconds(animDelay);
        }
    }

    void StartParrotRandomAnimation()
    {
        // Random.Range(1,3) yields 1 or 2, so the state is "Quest1" or "Quest2".
        int number = Random.Range(1,3);

        currentAnimator.CrossFade("Quest" + number,0f);
    }

    System.Collections.IEnumerator UpdateParrotAnimation()
    {
        while (true)
        {
            StartParrotRandomAnimation();
            yield return new WaitForSeconds(1.5f);
            currentAnimator.CrossFade("Idle", 0f);
            yield return new WaitForSeconds(animDelay);
        }
    }

    public void ShowParrot() {
        // The panel object stays hidden while a window is open, but enabled is set anyway so it
        // appears once the windows close.
        panel.gameObject.SetActive(!GUIManager.Instance.AnyWindowsOpened());
        panel.enabled = true;

        parrotParent.SetActive(true);
        mobParent.SetActive(false);

        // Random.Range(0,2) yields 0 or 1, so bee and ostrich are equally likely.
        var isBee = UnityEngine.Random.Range(0, 2) > 0;
        _beeAnimator.gameObject.SetActive(isBee);
        _ostrichAnimator.gameObject.SetActive(!isBee);
        currentAnimator = isBee ? _beeAnimator : _ostrichAnimator;

       StopAllCoroutines();
       StartCoroutine(UpdateParrotAnimation());
    }
   
    public void HideAll()
    {
        panel.gameObject.SetActive(false);
        panel.enabled = false;
        panel.gameObject.SetActive(false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        HideAll();
        // Without a stored quest the click only hides the panel.
        if(quest == null) return;
        Player.Current.Quests.QuestPendingBegin();
    }
}
