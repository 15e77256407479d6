/*
 * Runtime state of an entity's production queue. Jobs are queued with end times chained one after
 * another. UpdateSecond moves finished jobs off the head and turns those with an item ID into
 * drops, and the claim methods hand drops to the player's items with an experience bonus. Gems can
 * finish the head job early or buy extra queue slots. Each change fires a per-instance event and,
 * in most cases, a matching static event, and the queue, the drops and the bought slots are saved
 * to and loaded from JSON.
 */
using Mimenia.SDK.Items;
using Mimenia.SDK.Tools;
using Prime31;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
  public class ComponentJobQueueData : ComponentDataBase<ComponentJobQueue, ComponentJobQueueSettings>
  {
    /// <summary>
    /// Tail of the queue, the job that new jobs are chained after; it is cleared when the queue
    /// empties and restored on load.
    /// </summary>
    private EntityJob lastAddedJob;
    private long lastJobFinishtTime;
    /// <summary>
    /// Purchased waiting slots; the queue holds up to one more job than this count, the running
    /// one.
    /// </summary>
    private byte queueSlots;
    private Queue<EntityJob> jobs;
    private List<EntityDrop> drop;

    /// <summary>
    /// Static events mirror the instance events for listeners that watch every queue.
    /// </summary>
    public static event Action<ComponentJobQueueData, EntityJob> OnGlobalProduceEnqueue;

    public static event Action<ComponentJobQueueData, EntityJob> OnGlobalProduceBegin;

    public static event Action<ComponentJobQueueData, EntityJob> OnGlobalProduceFinish;

    public static event Action<ComponentJobQueueData> OnGlobalDropUpdate;

    public static event Action<ComponentJobQueueData, EntityDrop> OnGlobalDropClaimed;

    public static event Action<ComponentJobQueueData> OnGlobalDropsClaimed;

    public event Action<ComponentJobQueueData, EntityJob> OnProduceEnqueue;

    public event Action<ComponentJobQueueData, EntityJob> OnProduceBegin;

    public event Action<ComponentJobQueueData, EntityJob> OnProduceUpdate;

    public event Action<ComponentJobQueueData, EntityJob> OnProduceFinish;

    public event Action<ComponentJobQueueData> OnDropUpdate;

    public event Action<ComponentJobQueueData, EntityDrop> OnDropClaimed;

    public event Action<ComponentJobQueueData> OnDropsClaimed;

    public event Action OnQueueUpdate;

    protected override void OnInit()
    {
      base.OnInit();
      // With these argument positions, the current count is the lower bound and basic is the
      // value. So with basic 1 and max 5, a fresh 0 becomes 1 and a loaded 3 stays 3.
      this.queueSlots = (byte) Mathf.Clamp((int) this.Settings.queueSlotsBasic, (int) this.queueSlots, (int) this.Settings.queueSlotsMax);
    }

    public EntityJob AddJob(int jobDuration, int _itemID, int _count)
    {
      EntityJob job = this.MakeJob(jobDuration, _itemID, _count);
      if (job == null)
        return null;
      Extensions.Execute<ComponentJobQueueData, EntityJob>(this.OnProduceEnqueue, this, job);
      Extensions.Execute<ComponentJobQueueData, EntityJob>(ComponentJobQueueData.OnGlobalProduceEnqueue, this, job);
      // The new job is the head only when the queue was empty before, so it starts producing at
      // once.
      if (job == this.GetCurrentJob())
      {
        Extensions.Execute<ComponentJobQueueData, EntityJob>(this.OnProduceBegin, this, job);
        Extensions.Execute<ComponentJobQueueData, EntityJob>(ComponentJobQueueData.OnGlobalProduceBegin, this, job);
      }
      return job;
    }

    public EntityJob AddJob(ItemCraftData _receipe)
    {
      return this.AddJob(_receipe.Time, _receipe.Item.id, _receipe.Item.Count);
    }

    public EntityJob AddJob(ItemData _item)
    {
      ItemCraftData recipe = this.Settings.GetRecipe(_item);
      if (recipe != null)
        return this.AddJob(recipe);
      Debug.LogError("Failed to add task: receipe for item \"" + (_item != null ? _item.name : "null") + "\" not found for entity " + this.Entity.EntityData.name);
      return null;
    }

    public EntityJob AddJob(int jobDuration)
    {
      // This overload makes a job with ID -1, which yields no drop, and it fires no enqueue
      // events.
      EntityJob job = this.MakeJob(jobDuration);
      if (job == null)
        return null;
      if (job == this.GetCurrentJob())
      {
        Extensions.Execute<ComponentJobQueueData, EntityJob>(this.OnProduceBegin, this, job);
        Extensions.Execute<ComponentJobQueueData, EntityJob>(ComponentJobQueueData.OnGlobalProduceBegin, this, job);
      }
      return job;
    }

    private EntityJob MakeJob(int jobDuration, int jobID = -1, int _count = 0)
    {
      if (this.jobs == null)
        this.jobs = new Queue<EntityJob>();
      // There is room while Count < queueSlots + 1: with 2 slots a third job is accepted and a
      // fourth is refused.
      if ((int) this.queueSlots + 1 > this.jobs.Count)
      {
        // On an empty queue the job starts now; otherwise it starts when the tail ends. For
        // example, now 100 and duration 30 end at 130, and a following 20-second job ends at 150.
        EntityJob newJob = new EntityJob(jobID, _count, this.jobs.Count == 0 ? Clocks.time + jobDuration : this.lastAddedJob.endingTime + jobDuration);
        this.jobs.Enqueue(newJob);
        this.lastAddedJob = newJob;
        // Every accepted job sets the entity Busy, and UpdateSecond resets that state once the
        // queue drains.
        this.Entity.StateChange(this, EntityState.Busy);
        return newJob;
      }
      Debug.LogFormat("Jobs queue for {0} is full!", ((UnityEngine.Object) this.Owner).name);
      return null;
    }

    /// <summary>
    /// Returns the live queue, which is null until a job is made or state is loaded.
    /// </summary>
    public Queue<EntityJob> GetJobs()
    {
      return this.jobs;
    }

    public byte GetQueueSlots()
    {
      return this.queueSlots;
    }

    public EntityJob GetCurrentJob()
    {
      if (this.GotJob())
        return this.jobs.Peek();
      return null;
    }

    public bool GotJob()
    {
      return this.jobs != null && this.jobs.Count > 0;
    }

    /// <summary>
    /// Returns a copy, so callers can claim from it while the list changes.
    /// </summary>
    public EntityDrop[] GetDrop()
    {
      if (this.drop == null)
        return new EntityDrop[0];
      return this.drop.ToArray();
    }

    public bool GotDrop()
    {
      return this.drop != null && this.drop.Count > 0;
    }

    public void ClearDrop()
    {
      if (this.drop == null)
        return;
      int count = this.drop.Count;
      this.drop.Clear();
      // Listeners hear nothing when the list was already empty.
      if (count == 0)
        return;
      Extensions.Execute<ComponentJobQueueData>(this.OnDropUpdate, this);
      Extensions.Execute<ComponentJobQueueData>(ComponentJobQueueData.OnGlobalDropUpdate, this);
    }

    public bool ClaimDrop(bool _one = false)
    {
      if (this.drop == null || this.drop.Count == 0)
        return false;
      return this.ClaimDrop(this.drop[0], _one);
    }

    public bool ClaimDrop(EntityDrop _drop, bool _one = false)
    {
      if (!this.drop.Contains(_drop))
        return false;
      // Claims either one unit or the whole stack of this drop.
      int count = _one ? 1 : _drop.Count;
      bool added = this.Entity.Controller.Player.Items.AddItem(_drop.ID, count, this.Entity.ViewObject != null ? this.Entity.ViewObject.gameObject : null, ProcessMethod.TryToAddUntilDone, DisplayType.Normal);
      if (added)
      {
        // The drop shrinks only after the add succeeds, and it leaves the list when it reaches
        // zero.
        _drop.Count = Math.Max(0, _drop.Count - count);
        if (_drop.Count <= 0)
          this.drop.Remove(_drop);
        // Experience is ExpOnUse times the claimed count, rounded and at least 1. With ExpOnUse
        // 0.3, one unit gives 0.3, which rounds to 0 and is raised to 1, and two units give 0.6,
        // which rounds to 1.
        if (_drop.AsItem.ExpOnUse > 0.0)
          this.Entity.Controller.Player.Items.AddItem(ItemDatabase.instance.expId, Mathf.Max(Mathf.RoundToInt(_drop.AsItem.ExpOnUse * count), 1), this.Entity.ViewObject != null ? this.Entity.ViewObject.gameObject : null, ProcessMethod.Force, DisplayType.Normal);
        Extensions.Execute<ComponentJobQueueData>(this.OnDropUpdate, this);
        Extensions.Execute<ComponentJobQueueData>(ComponentJobQueueData.OnGlobalDropUpdate, this);
        Extensions.Execute<ComponentJobQueueData, EntityDrop>(this.OnDropClaimed, this, _drop);
        Extensions.Execute<ComponentJobQueueData, EntityDrop>(ComponentJobQueueData.OnGlobalDropClaimed, this, _drop);
        // The all-claimed events follow the per-drop ones only when this claim emptied the list.
        if (this.drop.Count == 0)
        {
          Extensions.Execute<ComponentJobQueueData>(this.OnDropsClaimed, this);
          Extensions.Execute<ComponentJobQueueData>(ComponentJobQueueData.OnGlobalDropsClaimed, this);
        }
      }
      return added;
    }

    public bool ClaimDropAll(bool _onlyAll = true, Dictionary<ItemData, float> _dropCountKoefs = null)
    {
      if (this.drop == null || this.drop.Count == 0)
        return false;
      bool canAddAll = true;
      PlayerItems items = this.Entity.Controller.Player.Items;
      // The pre-check asks whether one unit of each drop fits without forcing, before anything is
      // handed out.
      using (List<EntityDrop>.Enumerator enumerator = this.drop.GetEnumerator())
        while (enumerator.MoveNext())
        {
          if (!items.CanAddItem(enumerator.Current.ID, 1, ProcessMethod.Reject))
            canAddAll = false;
        }
      // In all-or-nothing mode, any drop that won't fit opens the storage-extension UI and nothing
      // is claimed.
      if (!canAddAll && _onlyAll)
      {
        UIExtendStorageInterface.Show();
        return false;
      }
      bool claimedAny = false;
      int index = 0;
      while (index < this.drop.Count)
      {
        EntityDrop entityDrop = this.drop[index];
        int amount = entityDrop.Count;
        // Scaling runs in order: the per-item factor (default 1) is applied and rounded, then a
        // festival multiplier above 1 is applied and truncated. For example, 10 units with factor
        // 1.3 and festival 1.5 give 13, then 19.
        if (_dropCountKoefs != null)
          amount = Mathf.RoundToInt(amount * _dropCountKoefs.GetOrDefault<ItemData, float>(entityDrop.AsItem, 1f));
        if (CBQuestManager.currentFestivalMultiplier > 1.0)
          amount = (int) ((double) amount * (double) CBQuestManager.currentFestivalMultiplier);
        // The first failed add stops the loop, leaving that drop and every drop after it in place.
        if (!items.AddItem(entityDrop.ID, amount, this.Entity.ViewObject != null ? this.Entity.ViewObject.gameObject : null, ProcessMethod.TryToAddUntilDone, DisplayType.Normal))
          break;
        // Experience here uses the drop's stored Count, not the scaled amount.
        if (entityDrop.AsItem.ExpOnUse > 0.0)
          this.Entity.Controller.Player.Items.AddItem(ItemDatabase.instance.expId, Mathf.Max(Mathf.RoundToInt(entityDrop.AsItem.ExpOnUse * entityDrop.Count), 1), this.Entity.ViewObject != null ? this.Entity.ViewObject.gameObject : null, ProcessMethod.Force, DisplayType.Normal);
        Extensions.Execute<ComponentJobQueueData, EntityDrop>(this.OnDropClaimed, this, entityDrop);
        Extensions.Execute<ComponentJobQueueData, EntityDrop>(ComponentJobQueueData.OnGlobalDropClaimed, this, entityDrop);
        claimedAny = true;
        // RemoveAt(index--) followed by ++index leaves index unchanged, so the element shifted
        // into this position is visited next.
        this.drop.RemoveAt(index--);
        ++index;
      }
      // List-level events fire once after the loop rather than once per drop.
      if (claimedAny)
      {
        Extensions.Execute<ComponentJobQueueData>(this.OnDropUpdate, this);
        Extensions.Execute<ComponentJobQueueData>(ComponentJobQueueData.OnGlobalDropUpdate, this);
        if (this.drop.Count == 0)
        {
          Extensions.Execute<ComponentJobQueueData>(this.OnDropsClaimed, this);
          Extensions.Execute<ComponentJobQueueData>(ComponentJobQueueData.OnGlobalDropsClaimed, this);
        }
        return true;
      }
      return false;
    }

    public void DoCurrentJob()
    {
      EntityJob job = this.GetCurrentJob();
      if (job == null)
        return;
      // Every queued job is pulled earlier by the head's remaining time, keeping the gaps between
      // them. With now at 100, end times of 160 and 200 become 100 and 140.
      long timeLeft = job.endingTime - Clocks.time;
      using (Queue<EntityJob>.Enumerator enumerator = this.jobs.GetEnumerator())
      {
        while (enumerator.MoveNext())
          enumerator.Current.endingTime -= timeLeft;
      }
      job.endingTime = Clocks.time;
      // A zero-delta update then processes the head, which now ends at the current time.
      this.UpdateSecond(0.0f);
    }

    public bool SpeedUp()
    {
      EntityJob currentJob = this.GetCurrentJob();
      if (currentJob == null)
        return false;
      // The gem price for the head job comes from GamePricing, and nothing changes when the gems
      // can't be removed.
      int gems = GamePricing.SpeedUpPrice(currentJob);
      PlayerItems items = this.Entity.Player.Items;
      if (!items.RemoveItem(items.Gems, gems, this.Entity.ViewObject != (UnityEngine.MonoBehaviour) null ? ((Component) this.Entity.ViewObject).gameObject : (GameObject) null, "SpeedUp"))
        return false;
      this.DoCurrentJob();
      return true;
    }

    public override void UpdateSecond(float _delta)
    {
      EntityJob job = this.GetCurrentJob();
      if (job == null)
        return;
      // Several jobs can be finished at the same tick, so heads are processed until CheckJobDone
      // is false for the head or the queue empties.
      while (job != null && job.CheckJobDone())
      {
        // Jobs with a negative ID yield no drop.
        if (job.ID >= 0)
        {
          // With a nonzero slot maximum, drops pile up; with zero, the list keeps only the latest
          // drop.
          if (this.Settings.queueSlotsMax > (byte) 0)
          {
            if (this.drop == null)
              this.drop = new List<EntityDrop>();
            this.drop.Add(new EntityDrop(job));
          }
          else
          {
            if (this.drop == null)
              this.drop = new List<EntityDrop>();
            else
              this.drop.Clear();
            this.drop.Add(new EntityDrop(job));
          }
        }
        else
          Debug.Log("Job done.");
        this.jobs.Dequeue();
        Extensions.Execute<ComponentJobQueueData, EntityJob>(this.OnProduceFinish, this, job);
        Extensions.Execute<ComponentJobQueueData, EntityJob>(ComponentJobQueueData.OnGlobalProduceFinish, this, job);
        job = this.GetCurrentJob();
        // Drop-update events fire for every finished job, including jobs that produced no drop.
        Extensions.Execute<ComponentJobQueueData>(this.OnDropUpdate, this);
        Extensions.Execute<ComponentJobQueueData>(ComponentJobQueueData.OnGlobalDropUpdate, this);
        if (job != null)
        {
          Extensions.Execute<ComponentJobQueueData, EntityJob>(this.OnProduceBegin, this, job);
          Extensions.Execute<ComponentJobQueueData, EntityJob>(ComponentJobQueueData.OnGlobalProduceBegin, this, job);
        }
      }
      // A drained queue clears the tail and resets the entity state. Otherwise, only the
      // instance-level update event reports the running head.
      if (this.jobs.Count == 0)
      {
        this.lastAddedJob = null;
        this.Entity.StateReset(this);
      }
      else
        Extensions.Execute<ComponentJobQueueData, EntityJob>(this.OnProduceUpdate, this, job);
    }

    public override void OnViewEnable(EntityView _viewObject)
    {
      if (!this.GotJob())
        return;
      // Re-fires the begin events for the running head whenever the view is enabled.
      Extensions.Execute<ComponentJobQueueData, EntityJob>(this.OnProduceBegin, this, this.jobs.Peek());
      Extensions.Execute<ComponentJobQueueData, EntityJob>(ComponentJobQueueData.OnGlobalProduceBegin, this, this.jobs.Peek());
    }

    public override JsonObject Serialize()
    {
      // The result stays null when there are no jobs, no drops and no slots beyond the basic
      // count.
      JsonObject _dict = null;
      if (this.jobs != null && this.jobs.Count > 0)
      {
        _dict = new JsonObject();
        JsonArray jobsJson = new JsonArray(this.jobs.Count);
        using (Queue<EntityJob>.Enumerator enumerator = this.jobs.GetEnumerator())
        {
          while (enumerator.MoveNext())
            jobsJson.Add(enumerator.Current.Serialize());
        }
        _dict.Add("jb", jobsJson);
      }
      if (this.drop != null && this.drop.Count > 0)
      {
        if (_dict == null)
          _dict = new JsonObject();
        JsonArray dropJson = new JsonArray(this.drop.Count);
        using (List<EntityDrop>.Enumerator enumerator = this.drop.GetEnumerator())
        {
          while (enumerator.MoveNext())
            dropJson.Add(enumerator.Current.Serialize());
        }
        _dict.Add("dr", dropJson);
      }
      // Slots are saved only when above the basic count, which is also the default used on load.
      if ((int) this.queueSlots > (int) this.Settings.queueSlotsBasic)
      {
        if (_dict == null)
          _dict = new JsonObject();
        _dict["s"] = (object) this.queueSlots;
      }
      return _dict;
    }

    public override void Deserialize(JsonObject _data)
    {
      // Jobs are always rebuilt, and the tail becomes the last loaded job so new jobs chain after
      // it.
      this.lastAddedJob = null;
      this.jobs = new Queue<EntityJob>();
      JsonArray jobsJson = JSONHelper.Get<JsonArray>(_data, "jb", null);
      if (jobsJson != null)
      {
        using (List<object>.Enumerator enumerator = jobsJson.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            EntityJob newJob = new EntityJob((JsonObject) enumerator.Current);
            this.lastAddedJob = newJob;
            this.jobs.Enqueue(newJob);
          }
        }
      }
      JsonArray dropJson = JSONHelper.Get<JsonArray>(_data, "dr", null);
      if (dropJson != null)
      {
        // Existing drops are replaced only when the data has a drop array; otherwise they are
        // kept.
        if (this.drop == null)
          this.drop = new List<EntityDrop>();
        else
          this.drop.Clear();
        using (List<object>.Enumerator enumerator = dropJson.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            JsonObject jsonObject = (JsonObject) enumerator.Current;
            this.drop.Add(new EntityDrop(jsonObject));
          }
        }
      }
      // Here the clamp is ordinary: the saved count, defaulting to basic, is held within basic to
      // max.
      this.queueSlots = (byte) Mathf.Clamp((int) JSONHelper.Get<byte>(_data, "s", this.Settings.queueSlotsBasic), (int) this.Settings.queueSlotsBasic, (int) this.Settings.queueSlotsMax);
    }

    public int SlotPrice(int _slotNumber)
    {
      // Only the next slot is priced; any other number, or one above the maximum, gives -1.
      if (_slotNumber > (int) this.Settings.queueSlotsMax || _slotNumber != (int) this.queueSlots + 1)
        return -1;
      // The price grows by 10 gems per slot above basic. For example, with basic 2 and current 2,
      // slot 3 costs 10.
      return (_slotNumber - (int) this.Settings.queueSlotsBasic) * 10;
    }

    public bool SlotPurchase()
    {
      int gems = this.SlotPrice((int) this.queueSlots + 1);
      // A price of -1 or 0 ends the purchase before any gems are taken.
      if (gems <= 0)
        return false;
      PlayerItems items = this.Entity.Player.Items;
      if (!items.RemoveItem(items.Gems, gems, this.Entity.ViewObject != (UnityEngine.MonoBehaviour) null ? ((Component) this.Entity.ViewObject).gameObject : (GameObject) null, "SlotPurchase_" + ((UnityEngine.Object) this.Entity.EntityData).name))
        return false;
      ++this.queueSlots;
      Extensions.Execute((Action) this.OnQueueUpdate);
      return true;
    }
  }
}
