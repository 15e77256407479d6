/*
 * Keeps a list of buttons for the current player's active quests whose active stage is
 * conditional. The list is hidden while any window is open or while the active player is not the
 * current one. Awake stores the static instance and subscribes to player, window and quest events;
 * stage, completion, pending and begin events all rebuild the list through Reset. _newQuests holds
 * quests that arrived as pending or begun, so their buttons show a new marker until RemoveFromNew
 * drops them.
 */
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using UnityEngine;

public class UIActiveQuest : MonoBehaviour
{

    [SerializeField] private GUIList questGuiList;

    public static UIActiveQuest instance;

    private void Awake()
    {
        instance = this;
        Player.OnAfterLoaded += Player_OnAfterLoaded;
        Player.OnActiveChanged += PlayerOnOnActiveChanged;
        GUIManager.OnWindowOpened += GUIManager_OnWindowOpened;
        GUIManager.OnWindowClosed += GUIManager_OnWindowClosed;
        
        CBQuestManager.OnQuestPending += CBQuestManager_OnQuestPending;
        CBQuestManager.OnQuestBegin += CbQuestManagerOnOnQuestBegin;
        CBQuestManager.OnQuestComplete += CBQuestManager_OnQuestComplete;
        CBQuestManager.OnQuestStage += CBQuestManager_OnQuestStage;
    }

    /// <summary>
    /// The parameter has a default so player events can call this without a window. The list comes
    /// back only when no window is left open and the active player is the current one.
    /// </summary>
    private void GUIManager_OnWindowClosed(WindowBase obj = null)
    {
        if (GUIManager.Instance.AnyWindowsOpened())
            return;
        if (Player.Active.IsCurrent())
            questGuiList.gameObject.SetActive(true);
    }
    private void GUIManager_OnWindowOpened(WindowBase obj = null)
    {
        questGuiList.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reuses the window handlers: switching to the current player acts like a closed window, and
    /// any other player acts like an opened one.
    /// </summary>
    private void PlayerOnOnActiveChanged(Player player)
    {
        if (player.IsCurrent())
            GUIManager_OnWindowClosed();
        else
            GUIManager_OnWindowOpened();
    }

    /// <summary>
    /// Loading the current player clears every new marker and rebuilds; loading any other player
    /// only hides the list.
    /// </summary>
    private void Player_OnAfterLoaded(Player player, bool arg2)
    {
        if (player.IsCurrent())
        {
            _newQuests.Clear();
            Reset();
        }
        else
        {
            questGuiList.gameObject.SetActive(false);
        }
    }

    private void CBQuestManager_OnQuestStage(QuestActionsOrder questActionsOrder, QuestActions arg2)
    {
        Reset();
    }

    private void CBQuestManager_OnQuestComplete(QuestActionsOrder questActionsOrder)
    {
        Reset();
    }

    List<QuestData> _newQuests=new List<QuestData>();
    
    private void CBQuestManager_OnQuestPending(QuestData quest)
    {
        // The quest is recorded as new before the rebuild, so its button shows the marker.
        _newQuests.AddOnce(quest);
        Reset(quest.Order);
    }

    private void CbQuestManagerOnOnQuestBegin(QuestActionsOrder questActionsOrder)
    {
        // Quest begins during the first 5 seconds after the level loads neither mark a quest new
        // nor rebuild the list.
        if (Time.timeSinceLevelLoad < 5f)
            return;
        _newQuests.AddOnce(questActionsOrder.OwnerQuest);
        Reset();
    }

 

    /// <summary>
    /// Gathers the current orders from every quest list and skips those with no active stage or a
    /// non-conditional stage. Buttons are filled by a separate counter, so skipped orders leave no
    /// gaps: with orders A (conditional), B (not) and C (conditional), A goes to element 0 and C to
    /// element 1.
    /// </summary>
    void Reset(QuestActionsOrder current=null)
    {
        questGuiList.Clear(0);
        List<QuestActionsOrder> orders=new List<QuestActionsOrder>();
        var questLists = Player.Current.Quests.AllQuests;
        foreach (var questList in questLists)
        {
            orders.AddRange(questList.GetCurrents());
        }
        int i = 0;
        foreach (var item in orders)
        {
            if (item.Active == null || !item.Active.IsConditionalStage)
            {
                continue;
            }
            var isNew = false;
            if (_newQuests != null)
                isNew = _newQuests.Contains(item.OwnerQuest);
            ((UiActiveQuestButton)questGuiList.getElement(i++, true)).Init(item, isNew);
        }
    }

    /// <summary>
    /// Called by a quest button when it is clicked, so later rebuilds no longer mark that quest as
    /// new.
    /// </summary>
    public void RemoveFromNew(QuestData quest)
    {
        _newQuests.Remove(quest);
    }
}
