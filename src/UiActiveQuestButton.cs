/*
 * One button in the active-quest list. Init binds a quest order, sets its icon and indicators, and
 * makes a click open QuestsInterface for that order. The button listens to OnQuestUpdateProgress
 * and, for its order's active act, switches between the done and update indicators. The new marker
 * replays its animation every animDelay seconds until a click hides it and tells UIActiveQuest to
 * forget the quest.
 */
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

public class UiActiveQuestButton : GUIItem
{
    [SerializeField] private Image image;
    [SerializeField] private Button button;
    [SerializeField] private ResourceIndicator indicatorDone;
    [SerializeField] private ResourceIndicator indicatorUpdate;
    [SerializeField] private Animator indicatorNew;
    /// <summary>
    /// Set by Init; read by the progress handler, IsComplete and the click handler.
    /// </summary>
    private QuestActionsOrder _questActionsOrder;

    public bool currentIsNew;
    
    public void Init(QuestActionsOrder _questActionsOrder, bool isNew)
    {
        // Removing the handler before adding it leaves exactly one subscription when a reused
        // element is initialised again.
        CBQuestManager.OnQuestUpdateProgress -= CBQuestManager_OnQuestUpdateProgress;
        CBQuestManager.OnQuestUpdateProgress += CBQuestManager_OnQuestUpdateProgress;
        image.sprite = _questActionsOrder.OwnerQuest.icon;
        this._questActionsOrder = _questActionsOrder;
        // The new marker is not hidden here, so it survives a rebuild.
        HideAllIndicators();
        if (isNew)
        {
            currentIsNew = true;
        }
        // currentIsNew is sticky: once set, a later Init with isNew false still shows the marker
        // until the button is clicked.
        if (currentIsNew)
            ShowNew();
        if (IsComplete())
            ShowDone();
        
        button.onClick.RemoveAllListeners();

        // QuestsInterface.Show is called with its default skip flag of true.
        button.onClick.AddListener(() =>
        {
            HideIndicators();
            QuestsInterface.Show(_questActionsOrder);
        });
    }

    private void OnDestroy()
    {
        CBQuestManager.OnQuestUpdateProgress -= CBQuestManager_OnQuestUpdateProgress;
    }

    private void HideAllIndicators()
    {
        indicatorDone.gameObject.SetActive(false);
        indicatorUpdate.gameObject.SetActive(false);
    }

    private void HideIndicators()
    {
        currentIsNew = false;
        indicatorUpdate.gameObject.SetActive(false);
        indicatorNew.gameObject.SetActive(false);
        StopAllCoroutines();
        UIActiveQuest.instance.RemoveFromNew(_questActionsOrder.OwnerQuest);
    }

    private void ShowDone()
    {
        indicatorUpdate.gameObject.SetActive(false);
        indicatorDone.gameObject.SetActive(true);
        indicatorDone.FinalPulseAnimation(0.5f);
    }
    private void ShowUpdate()
    {
        indicatorUpdate.gameObject.SetActive(true);
        indicatorDone.gameObject.SetActive(false);
        indicatorUpdate.FinalPulseAnimation(0.5f);
    }

    private void ShowNew()
    {
        indicatorNew.gameObject.SetActive(true);
        StartAnim();
    }

    /// <summary>
    /// Counts as complete only when every objective of every act is complete; an order with no
    /// objectives counts as complete.
    /// </summary>
    private bool IsComplete()
    {
        var acts = _questActionsOrder.Acts;
        foreach (var act in acts)
        {
            var objectives = act.GetObjectives();
            foreach (var objective in objectives)
            {
                if(!objective.IsComplete)
                    return false;
            }
        }

        return true;
    }

    private void CBQuestManager_OnQuestUpdateProgress(QuestActions questActions, QuestLogic arg2)
    {
        // Progress on any act other than this order's active one is ignored.
        if(_questActionsOrder.Active != questActions)
            return;
        if (IsComplete())
            ShowDone();
        else
            ShowUpdate();
    }

    [SerializeField] public float animDelay = 8f;
    protected void StartAnim()
    {
        if (indicatorNew == null)
            return;
        indicatorNew.CrossFade("Start",0f);
        // A coroutine cannot start on an inactive object, so in that case the marker plays its
        // start state once and does not repeat.
        if (!gameObject.activeInHierarchy)
            return;
       StopAllCoroutines();
       StartCoroutine(UpdateAnimation());
    }
    IEnumerator UpdateAnimation()
    {
        while (true)
        {
            yield return new WaitForSeconds(animDelay);
            indicatorNew.CrossFade("Start",0f);
        }
    }
}
