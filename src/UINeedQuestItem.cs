/*
 * Lists quest tasks as rows and builds the item list used for the OK check, where a finished task
 * needs none of its item.
 */
using Mimenia.SDK.Items;
using System.Collections.Generic;

public class UINeedQuestItem : UINeedBuyItem
{
	protected List<Item> items;

	protected virtual void SetItems(OtherQuestInfo questInfo)
	{
		if(!IsOpened)
			Open();

		int k = 0;

		itemsList.Clear();

        OtherQuestTask[] tasks = questInfo.tasks;
        items = new List<Item>();

        foreach (var task in tasks) {
			(itemsList.getElement(k ++) as LoadItemPrefab).Init(task, () => SetItems(questInfo));
            // A done task counts as needing 0 of its item, so it always passes CheckButtonActive.
            items.Add(task.State == OtherQuestState.done ? new Item(task.Item.id, 0) : task.Item);
		}

		CheckButtonActive(items);
	}
}
