/*
 * Fills the production-queue panel from a ComponentJobQueueData. The first job goes to the current
 * item and the rest go to the four slots; slots beyond the unlocked count show their purchase
 * price. nextSlot then finds where a new job would go.
 */
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using UnityEngine;

public class TaskPanel : MonoBehaviour
{
    [SerializeField]
    private TaskItem currentItem;
    [SerializeField]
    private TaskItem[] slots = new TaskItem[4];
	
    public void Init(ComponentJobQueueData jobData)
    {
        gameObject.SetActive(true);

        int showedSlots = jobData.GetQueueSlots();
        // Caps the unlocked count at the four slots. For example, 2 unlocked opens slots 0 and 1
        // and prices slot 2 with SlotPrice(3), because prices are asked for by one-based slot
        // number.
        if (showedSlots >= 5)
        {
            showedSlots = 4;
        }
        for (int i = 0; i < slots.Length; i++)
        {
            if (i < showedSlots)
            {
                slots[i].OpenSlot(true);
            }
            else
            {
                slots[i].OpenSlot(false, jobData.SlotPrice(i + 1));
            }
        }

        Queue<EntityJob> jobs = jobData.GetJobs() != null ? new Queue<EntityJob>(jobData.GetJobs()) : null;

        if (jobs != null && jobs.Count > 0)
        {
            currentItem.InitCurrentJob(jobs.Dequeue());

            // Queued jobs fill slots in array order without checking open; once the queue runs
            // out, only open slots are reset to empty.
            foreach(var slot in slots)
            {
                if (jobs.Count > 0)
                {
                    slot.InitNextJobs(jobs.Dequeue().ID);
                }
                else if(slot.open)
                {
                    slot.Empty = true;
                }
            }
        }
        else
        {
            currentItem.Empty = true;

            foreach (var slot in slots)
            {
                if (slot.open)
                {
                    slot.Empty = true;
                }
            }
        }

    }   

    public TaskItem nextSlot()
    {
        // Returns the current item if it is idle, otherwise the first open empty slot, or null
        // when every place is taken.
        if(currentItem.Empty)
        {
            return currentItem;
        }
        else
        {
            foreach(var itemSlot in slots)
            {
                if(itemSlot.Empty && itemSlot.open)
                {
                    return itemSlot;
                }
            }
        }
        return null;
    }
}
