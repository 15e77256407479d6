/*
 * Shows one quest order in a window. Show fetches the window from GUIManager, opens it and, only
 * if it really opened, passes the order to LoadData, which starts LoadRoutine. The routine waits
 * for quest data, then fills the title, description, an objective checklist and a reward list, and
 * wires takeRewardButton by quest type. For type 2 quests the button closes the window and may
 * claim the reward; for other types it only closes. Refresh reloads using the stored order and
 * skip flag, so Show must have run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;
	
public class QuestsInterface : WindowBase{

	[SerializeField] private Text titleText;
	[SerializeField] private Text descriptionText;
	[SerializeField] private GUIList rewardsItem;
	[SerializeField] private GUIList questItem;
	[SerializeField] private Button takeRewardButton;
	[SerializeField] private Button closeButton;
	[SerializeField] private Image questGiverImage;
	[SerializeField] private Sprite questGiverSprite;
	#region MonoBehavior
	
	#endregion
	
	#region Window events
	/// <summary>
	/// Window last returned by Show; Refresh works on this static instead of on an instance.
	/// </summary>
	private static QuestsInterface _wnd;
	/// <summary>
	/// Stored by LoadData so GetReward and Refresh can reuse the order after the load has finished.
	/// </summary>
	private QuestActionsOrder _questActionsOrder;
	private bool _isSkip=true;
	
	public override void OnOpen()
	{
		// OnClose removes all listeners, so adding one on every open never stacks duplicate close
		// handlers.
		closeButton.onClick.AddListener(delegate() { Close(false); });
		base.OnOpen();
	}

	public override void OnClose()
	{
        closeButton.onClick.RemoveAllListeners();
        takeRewardButton.onClick.RemoveAllListeners();
		
		base.OnClose();
	}
	#endregion
	
	#region Static methods
	internal static void Show(QuestActionsOrder _questActionsOrder, bool isSkip=true)
	{
		_wnd = GUIManager.Instance.GetWindow<QuestsInterface>();
		_wnd.Open();
	    // Open can leave the window closed; in that case no data is loaded.
	    if (!_wnd.IsOpened) return;
	    _wnd.LoadData(_questActionsOrder, isSkip);
	}
	#endregion
	
	#region Other methods


    IEnumerator LoadRoutine(QuestActionsOrder questActionsOrder)
    {
        // Nothing is read from the quest until CBQuest.available turns true, so the texts are
        // never filled from data that is not ready.
        yield return new WaitUntil(() => CBQuest.available);
        questGiverImage.sprite = questGiverSprite;
        var title = questActionsOrder.OwnerQuest.GetTitle(questActionsOrder);
        var description = questActionsOrder.OwnerQuest.GetDescription(questActionsOrder);
        titleText.text = title;
        descriptionText.text = description;
        // Quest type 2 selects the conditional path for the reward button, its label and which
        // objects end up shown.
        bool isQuestConditional = questActionsOrder.OwnerQuest.Type == 2;
        
        yield return null;
        bool questComplete = false;
        int i = 0;
        questItem.Clear(0);
        var acts = questActionsOrder.Acts.ToList();
        // Only the last act's objectives and rewards are shown, so Acts must hold at least one
        // act.
        QuestActions lastAct = acts[acts.Count - 1];
       

        foreach (var item in lastAct.GetObjectives())
        {
            var checkListItem = questItem.getElement(i++, true).GetComponent<CheckListItemPrefab>();
            // Progress is clamped for display, e.g. progress 7 of max 5 shows as 5 of 5.
            var amount = Mathf.Min(item.Progress, item.MaxProgress);
            var collect = item.Owner as QuestLogicCollect;
            // Collect objectives also get an item instance built from the item's data and count;
            // other objectives pass null.
            checkListItem.Init(amount, item.MaxProgress, item.Icon, collect != null ? Extensions.InstanceItem(collect.Item.Data, (int)collect.Item.Count) : null);

            // The test does not depend on the objective, so any one objective marks the quest
            // complete when skipping is on and all acts are done; with no objectives questComplete
            // stays false.
            if (_isSkip && questActionsOrder.IsAllActsDone)
            {
                takeRewardButton.interactable = true;
                questComplete = true;
            }

        }
        rewardsItem.Clear(0);
        SetRewardItems(questActionsOrder.Acts[questActionsOrder.Acts.Count - 1].GetReward());

        // The routine can run again through Refresh, so old listeners are cleared before new ones
        // are added.
        takeRewardButton.onClick.RemoveAllListeners();
        if (isQuestConditional)
        {
            if (questComplete)
            {
                takeRewardButton.interactable = true;
            }
            takeRewardButton.onClick.AddListener(() =>
            {
                Close(false);
                // questComplete is captured when the load runs, so progress made afterwards counts
                // only after a reload.
                if (_isSkip && questComplete)
                {
                    GetReward();
                }
            });
            takeRewardButton.GetComponentInChildren<Text>().text = Language.Get("watch_to_end", new string[0]).ToUpper();
        }
        else
        {
            takeRewardButton.GetComponentInChildren<Text>().text = Language.Get("button_apply", new string[0]).ToUpper();
            takeRewardButton.onClick.AddListener(() => { Close(false); });
        }
        // Hiding its own object stops this routine, so the window is set up first.
        gameObject.SetActive(!isQuestConditional);
        // The active-quest list is shown exactly when this window's object is hidden.
        UIActiveQuest.instance.gameObject.SetActive(isQuestConditional);
    }

    private void LoadData(QuestActionsOrder questActionsOrder, bool isSkip)
    {
        // Stops an earlier load so it cannot finish later and overwrite the data for the new
        // order.
        StopAllCoroutines();
        _isSkip = isSkip;
        _questActionsOrder = questActionsOrder;
        
        StartCoroutine(LoadRoutine(questActionsOrder));
    }
	
	/// <summary>
	/// Creates one reward element per item, taken in order by index, and shows the item's count as
	/// text.
	/// </summary>
	private void SetRewardItems(IList<Item> items)
	{
	    int i = 0;
	    rewardsItem.Clear(0);
	    foreach (var item in items)
	    {
            ((ItemPrefab)rewardsItem.getElement(i++, true)).Init(item.id, item.Count.ToString());
        }
	}
	
	private void GetReward()
	{
		// Claims the reward for the stored order, passing null as the second argument.
		Player.Current.Quests.GetReward(_questActionsOrder, null);
	}

	/// <summary>
	/// Reruns the load on the static window with its own stored order and skip flag.
	/// </summary>
	static internal void Refresh() {
		_wnd.LoadData(_wnd._questActionsOrder, _wnd._isSkip);
	}
	#endregion
}
