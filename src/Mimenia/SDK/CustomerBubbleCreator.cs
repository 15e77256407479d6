/*
 * Shows quest and sale bubbles above customers and citizens through static events wired up when
 * the game loads. A quest reminder shows the icon of the first task's item. For customers this
 * bubble is hidden after two seconds, while citizens keep a named group until they buy or reject.
 * A sale shows a smile that hides after three seconds. For citizens, a sale or rejection first
 * clears all their bubbles.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.Quests;
using UnityEngine;
 
namespace Mimenia.SDK
{
    public static class CustomerBubbleCreator
    {
        [RuntimeInitializeOnLoadMethod]
        private static void Init()
        {
            EntityCustomer.OnQuestRemind += ShowBubble;
            EntityCustomer.OnGlobalSold += OnSell;

            EntityCitizen.OnQuestRemind += ShowBubble;
            EntityCitizen.OnGlobalSold += (EntityCitizen _citizen, QuestInfo _info) =>
            {
                HideBubble(_citizen, _info);
                OnSell(_citizen, _info);
            };
            EntityCitizen.OnGlobalRejected += HideBubble;
        }

        private static void HideBubble(EntityCitizen _entityCitizen, QuestInfo _questInfo)
        {
            Bubbles.HideAll(_entityCitizen.BubbleNode);
        }

        private static void ShowBubble(EntityCitizen _entityCitizen, QuestInfo _questInfo)
        {
            MakeBubble(_questInfo, _entityCitizen.BubbleNode, "questBubble");
        }

        private static void OnSell(EntityBase _customer, QuestInfo _questInfo)
        {
            // The smile group is hidden after three seconds.
            BubbleGroup bubbleGroup = Bubbles.ShowCustom(_customer.BubbleNode, new[] { Bubbles.BSmile() });
            Bubbles.Hide(bubbleGroup, 3f);
        }

        private static void ShowBubble(EntityCustomer _customer, QuestInfo _quest)
        {
            // Customers that are not waiting for a quest, or that have no bubble node, get no
            // reminder.
            if (!_customer.IsWaitingForQuest || _customer.BubbleNode == null)
            {
                return;
            }

            BubbleGroup group = MakeBubble(_quest, _customer.BubbleNode);
            if (group == null)
            {
                return;
            }
            Bubbles.Hide(group, 2f);
        }

        private static BubbleGroup MakeBubble(QuestInfo _info, Transform _bubbleNode, string _name = "")
        {
            // Returns null when there is no quest, no task or no node; otherwise only the first
            // task's item icon is shown.
            if (_info == null || _info.tasks.Count == 0 || _bubbleNode == null)
            {
                return null;
            }
            ItemData item = ItemDatabase.instance[_info.tasks.First().itemID];
            IconBubble icon = Bubbles.BIcon(item.icon);
            return Bubbles.ShowCustom(_bubbleNode, _name, new[] { icon });
        }
    }
}
