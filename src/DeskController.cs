/*
 * Shows one icon per desk slot for the quests of a quest manager component chosen in the
 * inspector. OnEnable finds that component on the current player, subscribes to its updates and to
 * item changes, then redraws, and OnDisable unsubscribes.
 */
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using UnityEngine;

public class DeskController : MonoBehaviour
{
    [TypeSerialisedFilter(typeof(QuestManagerBasic), false)]
    public TypeSerialized ManagerType;

    public Sprite IconActive;
    public Sprite IconReady;
    public Sprite IconComplete;
    public SpriteRenderer[] Icons;

    QuestManagerBasic QuestManager;

    /// <summary>
    /// Slot i shows quest i. The icon is cleared when quests are hidden, the slot is empty, the
    /// quest is neither active nor complete, or it has no tasks; otherwise complete outranks ready,
    /// which outranks active.
    /// </summary>
    void Refresh()
    {
        for (int i = 0; i < Icons.Length; i++)
        {
            QuestInfo quest = QuestManager.ActiveQuests.Get(i, null);

            if (QuestManager.hideQuests)
            {
                Icons[i].sprite = null;
                continue;
            }
            if (quest == null)
            {
                Icons[i].sprite = null;
                continue;
            }
            if (quest.state != QuestState.Active && quest.state != QuestState.Complete)
            {
                Icons[i].sprite = null;
                continue;
            }
            if (quest.tasks.Count == 0)
            {
                Icons[i].sprite = null;
                continue;
            }

            if (quest.state == QuestState.Complete)
            {
                Icons[i].sprite = IconComplete;
            }
            else
            {
                Icons[i].sprite = quest.ready ? IconReady : IconActive;
            }
        }
    }

    void OnEnable()
    {
        // The cast throws if ManagerType finds a component that is not a QuestManagerBasic.
        QuestManager = (QuestManagerBasic)Player.Current.GetComponent(ManagerType);
        QuestManager.OnUpdate += Refresh;

        QuestManager.Player.Items.ItemsUpdatedEvent += OnItems;

        Refresh();
    }

    void OnDisable()
    {
        QuestManager.OnUpdate -= Refresh;
        QuestManager.Player.Items.ItemsUpdatedEvent -= OnItems;
    }

    /// <summary>
    /// Item changes can change whether quests are ready, so the icons are redrawn.
    /// </summary>
    void OnItems(int _pId, int _pCount)
    {
        Refresh();
    }
}
