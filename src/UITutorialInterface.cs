/*
 * Tutorial popup that shows a hint text, an optional Next button and an animated character. Show
 * replaces the text and the callback, opens the window if needed and shows the character. However
 * the popup ends (Next, a camera click, a delayed close or OnClose), the stored OnNext callback
 * runs and is then cleared. Characters are instantiated once per prefab, stripped of their
 * gameplay components and parented under mobParent. Later calls reuse them by name, and an
 * Animator or spine loop cycles their idle states.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using System.Linq;
using System.Collections;
using Mimenia.SDK.Entities;

public class UITutorialInterface : WindowBase
{
    public enum TutorialPosition
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        BottomCenter,
        Center
    }

    [SerializeField]
    [UsedImplicitly]
    private Button nextButton;
    /// <summary>
    /// Reads the static instance set in Awake, so it only works after the window has woken.
    /// </summary>
    public static Button NextButton { get { return instance.nextButton; } }

    [SerializeField]
    [UsedImplicitly]
    private Text text;

    [SerializeField]
    [UsedImplicitly]
    private GameObject defaultMob;

    private event Action OnNext;

    private static UITutorialInterface instance;
    private bool justShown;

    private Coroutine CloseRoutine;

    public GameObject mobParent;

    private List<GameObject> allMobs = new List<GameObject>();

    [SerializeField]
    private float animDelay = 8f;

    /// <summary>
    /// Waits two frames before closing, which gives a Show in between the chance to cancel the
    /// close through CloseCancel.
    /// </summary>
    private IEnumerator TimeoutClose()
    {
      yield return null;
      yield return null;
      Close(true);
      OnNext.Execute();
      OnNext = null;
      CloseRoutine = null;
    }

    /// <summary>
    /// justShown stays true only until the next frame, so Hide(true) ignores hide requests made in
    /// the same frame as a Show.
    /// </summary>
    private IEnumerator JustShownRoutine()
    {
        justShown = true;

        yield return null;

        justShown = false;
    }

    /// <summary>
    /// Returning false stops the base close. Instead one delayed close is scheduled, and further
    /// requests are ignored while it is pending.
    /// </summary>
    protected override bool TryClose()
    {
        if (IsOpened && gameObject.activeSelf && CloseRoutine == null)
        {
            CloseRoutine = StartCoroutine(TimeoutClose());
        }
        
        return false;
    }

    private void CloseCancel()
    {
        if (CloseRoutine != null)
        {
            StopCoroutine(CloseRoutine);
            CloseRoutine = null;
        }
    }

    private void NextStep()
    {
      Close(false);
      OnNext.Execute();
      OnNext = null;
    }

    protected override void Awake()
    {
      instance = this;
      // base.Awake is not called here; the popup settings are assigned directly.
      Settings = WindowSettings.Popup;
    }

    public override void OnOpen()
    {
      nextButton.onClick.RemoveAllListeners();
      nextButton.onClick.AddListener(NextStep);
    }

    public override void OnClose()
    {
      GameCamera.OnClick -= OnClick;
      nextButton.onClick.RemoveAllListeners();
      // Closing by any route also runs the pending callback, so a step ends even when Next was not
      // pressed.
      OnNext.Execute();
      OnNext = null;
    }

    private void OnClick(Transform _transform)
    {
      Close(false);
    }

    public static void Show(string _text, [CanBeNull] Action _onNext, TutorialPosition _position = TutorialPosition.TopLeft,
                            bool _forceButton = false, GameObject mob = null)
    {
        var inst = GUIManager.Instance.GetWindow<UITutorialInterface>();
        inst.text.text = _text;

        // The previous callback runs before it is replaced, so a Show that overrides an unanswered
        // step still fires that step's callback.
        inst.OnNext.Execute();
        inst.OnNext = _onNext;

        // The Next button appears only when a callback is given. A camera click closes the popup
        // only when there is no callback and _forceButton is set; unsubscribing first keeps the
        // handler from being added twice.
        inst.nextButton.gameObject.SetActive(_onNext != null);

        GameCamera.OnClick -= inst.OnClick;
        if (_onNext == null && _forceButton)
        {
            GameCamera.OnClick += inst.OnClick;
        }

        inst.CloseCancel();

        if (!inst.IsOpened)
        {
            inst.Open();
        }

        inst.ShowMob(mob);

        if (inst.gameObject.activeSelf)
        {
            inst.StartCoroutine(inst.JustShownRoutine());
        }
    }

    public static void Hide(bool _weak = false)
    {
        var inst = GUIManager.Instance.GetWindow<UITutorialInterface>();

        if (inst.IsOpened)
        {
            // With _weak set, a Hide in the same frame as a Show is ignored; otherwise the popup
            // closes.
            if (!_weak || !inst.justShown)
            {
                inst.Close(false);
            }
        }
    }

    public static bool IsOpen()
    {
        var inst = GUIManager.Instance.GetWindow<UITutorialInterface>();
        // Reports whether the GameObject is active, not the IsOpened flag.
        return inst.gameObject.activeSelf;
    }

    public void ShowMob(GameObject mobPrefab)
    {
        if (mobPrefab == null)
            mobPrefab = defaultMob;

        // Stops the previous character's animation loop before the next one starts.
        StopAllCoroutines();
        ShowMobsPrefab(mobPrefab);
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
            // The match is by name containment in either direction: a prefab "Fox" reuses an
            // instance "Fox_Red", and the reverse also matches.
            if (prefab.name.Contains(mob.name) || mob.name.Contains(prefab.name))
            {
                mob.gameObject.SetActive(true);
                StartClickerAnim(mob);
                return;
            }
        }

        SetMobsPrefab(prefab);
    }

    private void SetMobsPrefab(GameObject prefab)
    {
        var mob = Instantiate(prefab);
        // Stripping "(Clone)" lets later lookups compare the instance name against the prefab
        // name.
        mob.name = mob.name.Replace("(Clone)", string.Empty);
        allMobs.Add(mob);

        UnitAppearance appearance = mob.GetComponent<UnitAppearance>();

        if (appearance != null)
            appearance.enabled = false;

        Billboard billboard = mob.GetComponent<Billboard>();

        if (billboard != null)
            billboard.enabled = false;

        YardUnit yardUnit = mob.GetComponent<YardUnit>();

        if (yardUnit != null)
            yardUnit.enabled = false;

        // These components are switched off so the copy does not act like a unit in the world or
        // react to clicks.
        BoxCollider clickerCollider = mob.GetComponent<BoxCollider>();

        if (clickerCollider != null)
            clickerCollider.enabled = false;

        ClickerObject clickerObject = mob.GetComponent<ClickerObject>();

        if (clickerObject != null)
            clickerObject.enabled = false;

        mob.gameObject.layer = 5;

        mob.transform.SetParent(mobParent.transform);

        Transform[] children = mob.GetComponentsInChildren<Transform>(true);

        mob.layer = 5;

        // GetComponentsInChildren was called with true, so inactive children also move to layer 5
        // along with the root.
        foreach (Transform child in children)
        {
            child.gameObject.layer = 5;
        }

        mob.SetActive(false);
        mob.transform.SetParent(mobParent.transform);
        mob.transform.localPosition = Vector3.zero;
        mob.transform.localScale = Vector3.one;
        mob.transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
        mob.SetActive(true);
        allMobs.Add(mob);

        StartClickerAnim(mob);
    }

    private void StartClickerAnim(GameObject clicker)
    {
        StopAllCoroutines();

        List<string> idleAnimationStates = new List<string>();

        UnitAppearance appearance = clicker.GetComponent<UnitAppearance>();

        if (appearance != null)
            idleAnimationStates = appearance.IdleAnimationStates;

        Animator mobAnimator = clicker.GetComponent<Animator>() ?? clicker.GetComponentInChildren<Animator>();

        if (mobAnimator != null)
        {
           StartAnim(mobAnimator);
        }

        SkeletonAnimation spine = clicker.GetComponent<SkeletonAnimation>();

        if (spine != null)
        {
            // StartAnim's StopAllCoroutines runs before this coroutine starts, so an object with
            // both an Animator and a spine component runs both loops.
            StartCoroutine(UpdateClickerAnimation(spine, idleAnimationStates));
        }
    }

    /// <summary>
    /// "Hello" plays at once, then UpdateAnimation picks "Hello" or "Wait" at random every
    /// animDelay seconds until coroutines are stopped.
    /// </summary>
    private void StartAnim(Animator anim)
    {
        anim.CrossFade("Hello", 0);
        StopAllCoroutines();
        StartCoroutine(UpdateAnimation(anim));
    } 

    private IEnumerator UpdateAnimation(Animator mobAnimator)
    {
        while (true)
        {
            yield return new WaitForSeconds(animDelay);
            string nextState = UnityEngine.Random.Range(0, 2) == 0 ? "Hello" : "Wait";
            mobAnimator.CrossFade(nextState, 0f);
        }
    }

    /// <summary>
    /// Each cycle plays a random idle state for 1.5 seconds, then "stay_wait" for animDelay seconds
    /// (8 by default); idleAnimationStates must not be empty.
    /// </summary>
    IEnumerator UpdateClickerAnimation(SkeletonAnimation spine,List<string> idleAnimationStates)
    {
    	while (true)
        {
            spine.AnimationName = idleAnimationStates[UnityEngine.Random.Range(0, idleAnimationStates.Count)];
            
            yield return new WaitForSeconds(1.5f);
            spine.AnimationName = "stay_wait";

            yield return new WaitForSeconds(animDelay);
        }
    }

    
}
