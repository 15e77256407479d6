/*
 * Models quests as item tasks plus rewards, converts them to and from JSON with short keys, and
 * manages one player's active quests. QuestInfo packs its owner generator and quest ID into one
 * int, which is the key used to find premade quests and to record them as done. PremadeQuest saves
 * only per-task progress onto tasks authored in advance. QuestManagerBasic offers an available
 * premade quest first and otherwise builds a random one from category settings. It raises local
 * and then global events on new, completed and rejected quests.
 */
using System.Text;
using Prime31;
using UnityEngine;
using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;

namespace Mimenia.SDK.Quests
{
  [Serializable]
  public class QuestTask
  {
    public enum QuestType { Produce, Procure, CompleteXP, CompleteCoins, CompleteUniversal }

    public QuestTaskType type;

    /// <summary>
    /// Only Items_Get maps to Procure; every other task type reports CompleteUniversal, so Produce,
    /// CompleteXP and CompleteCoins never come from this property.
    /// </summary>
    public QuestType Kind
    {
      get { return type == QuestTaskType.Items_Get ? QuestType.Procure : QuestType.CompleteUniversal; }
    }

    [TypeSwitch(typeof(ItemDatabase))]
    public int itemID;
    public int itemCount = 1;

    [NonSerialized]
    protected int _progress;

    /// <summary>
    /// For task types where NeedSaveProgress is true, the count is kept in _progress. For the rest,
    /// each read asks QuestConnections.GetTaskProgress and assignments are dropped.
    /// </summary>
    public int progress
    {
      get
      {
        if (QuestConnections.NeedSaveProgress(type))
          return _progress;
        return QuestConnections.GetTaskProgress(this);
      }
      set
      {
        if (QuestConnections.NeedSaveProgress(type))
          _progress = value;
      }
    }

    public override string ToString()
    {
      return type + ", need " + ItemDatabase.instance[itemID].name + " x " + itemCount + ". Progress: " + progress;
    }

    public static explicit operator Item(QuestTask _info)
    {
      return new Item(_info.itemID, _info.itemCount);
    }
  }

  [Serializable]
  public class QuestReward
  {
    public QuestRewardType type;
    public QuestRewardVisibility visibility;
    [TypeSwitch(typeof(ItemDatabase))]
    public int itemID;
    public int itemCount = 1;

    public override string ToString()
    {
      return type + ", recieve " + ItemDatabase.instance[itemID].name + " x " + itemCount;
    }

    /// <summary>
    /// Missing keys read as 0, so an absent count gives itemCount 0 rather than the field default
    /// of 1; null input changes nothing.
    /// </summary>
    public virtual void Deserialize(JsonObject data)
    {
      if (data == null)
        return;
      type = (QuestRewardType)JSONHelper.Get<byte>(data, "t", 0);
      itemID = JSONHelper.Get<int>(data, "i", 0);
      itemCount = JSONHelper.Get<int>(data, "c", 0);
      visibility = (QuestRewardVisibility)JSONHelper.Get<byte>(data, "v", 0);
    }

    public virtual JsonObject Serialize()
    {
      var dict = new JsonObject();
      dict.Add("t", type);
      dict.Add("i", itemID);
      dict.Add("c", itemCount);
      dict.Add("v", visibility);
      return dict;
    }
  }

  [Serializable]
  public class QuestInfo
  {
    public List<QuestTask> tasks = new List<QuestTask>();
    public List<QuestReward> rewards = new List<QuestReward>();
    public QuestType type;
    public byte questGiver;
    public GeneratorData Owner;
    public QuestState state;
    private QuestComplexity _complex;

    /// <summary>
    /// -1 means no premade ID; LoadQuest treats a saved non-negative id as a premade quest.
    /// </summary>
    public short ID = -1;
    public long time = -1L;

    /// <summary>
    /// Returns -1 when there is no Owner; the setter looks the generator up by ID.
    /// </summary>
    public int OwnerID
    {
      get
      {
        return Owner != null ? Owner.id : -1;
      }
      set
      {
        Owner = GeneratorDatabase.instance[value];
      }
    }

    public int ComplexID
    {
      get { return MakeComplexID(ID, OwnerID); }
    }

    /// <summary>
    /// Owner+1 goes above bit 16 and the quest ID into the low 16 bits: owner 3 with ID 5 gives (4
    /// &lt;&lt; 16) | 5 = 262149. With no owner (-1) the result equals the plain ID, which
    /// getPremadeById relies on for the manager's own quests.
    /// </summary>
    public static int MakeComplexID(int _id, int _owner)
    {
      return ((_owner + 1) << 16) | _id;
    }

    /// <summary>
    /// For 262149, shifting right by 16 gives 4, and subtracting 1 gives owner 3; GetQuestID keeps
    /// 262149 &amp; 0xFFFF = 5. A plain ID below 65536 gives owner -1.
    /// </summary>
    public static int GetOwnerID(int _id)
    {
      return (_id >> 16) - 1;
    }

    public static GeneratorData GetOwner(int _id)
    {
      return GeneratorDatabase.instance[GetOwnerID(_id)];
    }

    public static int GetQuestID(int _id)
    {
      return _id & 0xFFff;
    }

    /// <summary>
    /// Setting changed makes the next Serialize rebuild its cache so that the done key is written.
    /// </summary>
    public void SetComplete()
    {
      state = QuestState.Complete;
      changed = true;
    }

    /// <summary>
    /// True only while the quest is Active and each task's progress is at or above its itemCount.
    /// An Active quest without tasks is ready at once, and a task with itemCount 0 never blocks it.
    /// </summary>
    public bool ready
    {
      get
      {
        if (state != QuestState.Active)
        {
          return false;
        }
        foreach (var task in tasks)
        {
          if (task.progress < task.itemCount)
          {
            return false;
          }
        }
        return true;
      }
    }

    public void OnSetActive()
    {
      QuestConnections.SetActive(this);
    }

    public void OnSetDone()
    {
      QuestConnections.SetDone(this);
    }

    /// <summary>
    /// Cache returned by Serialize. Deserialize stores its input here, so an unchanged loaded quest
    /// serializes back as the same object it was read from.
    /// </summary>
    protected JsonObject serialized;
    protected bool changed;

    public virtual QuestComplexity complex
    {
      get
      {
        return _complex;
      }
      set
      {
        _complex = value;
      }
    }

    public override string ToString()
    {
      var sb = new StringBuilder();
      sb.AppendLine("Quest of type " + type + " from " + questGiver);
      sb.AppendLine("Tasks: ");
      foreach (QuestTask task in tasks)
      {
        sb.AppendLine(task.ToString());
      }
      sb.AppendLine("Reward: ");
      foreach (QuestReward rew in rewards)
      {
        sb.AppendLine(rew.ToString());
      }

      return sb.ToString();
    }

    /// <summary>
    /// Task and reward lists are replaced only when their arrays are present. State depends only on
    /// whether a done key exists, so any quest without one loads as Active.
    /// </summary>
    public virtual void Deserialize(JsonObject data)
    {
      if (data == null)
        return;
      serialized = data;
      ID = JSONHelper.Get<short>(data, "id", -1);
      OwnerID = JSONHelper.Get<int>(data, "ow", -1);
      questGiver = JSONHelper.Get<byte>(data, "g", 0);
      type = (QuestType)JSONHelper.Get<byte>(data, "t", 0);
      var taskData = JSONHelper.Get<JsonArray>(data, "task", null);
      if (taskData != null)
      {
        tasks = new List<QuestTask>(taskData.Count);
        foreach (JsonObject taskObj in taskData)
        {
          // The progress assignment is ignored for task types that do not save progress.
          tasks.Add(new QuestTask
          {
            type = (QuestTaskType)JSONHelper.Get<byte>(taskObj, "t", 0),
            itemID = JSONHelper.Get<int>(taskObj, "i", 0),
            itemCount = JSONHelper.Get<int>(taskObj, "c", 0),
            progress = JSONHelper.Get<int>(taskObj, "p", 0)
          });
        }
      }
      var rewData = JSONHelper.Get<JsonArray>(data, "rew", null);
      if (rewData != null)
      {
        rewards = new List<QuestReward>(rewData.Count);
        foreach (JsonObject rewObj in rewData)
        {
          rewards.Add(new QuestReward
          {
            type = (QuestRewardType)JSONHelper.Get<byte>(rewObj, "t", 0),
            itemID = JSONHelper.Get<int>(rewObj, "i", 0),
            itemCount = JSONHelper.Get<int>(rewObj, "c", 0),
            visibility = (QuestRewardVisibility)JSONHelper.Get<byte>(rewObj, "v", 0)
          });
        }
      }
      state = data.ContainsKey("done") ? QuestState.Complete : QuestState.Active;
    }

    /// <summary>
    /// The JSON is rebuilt only when nothing is cached or changed is set. Otherwise the same
    /// JsonObject is returned, so editing it alters the cache.
    /// </summary>
    public virtual JsonObject Serialize()
    {
      if (serialized == null || changed)
      {
        changed = false;
        var dict = new JsonObject();
        var tasks = new JsonArray();
        dict["id"] = ID;
        if (OwnerID >= 0)
        {
          dict["ow"] = OwnerID;
        }
        dict["g"] = questGiver;
        dict["t"] = type;
        foreach (QuestTask item in this.tasks)
        {
          var task = new JsonObject();
          task.Add("t", (byte)item.type);
          task.Add("i", item.itemID);
          task.Add("c", item.itemCount);
          // Other task types recompute progress on load through GetTaskProgress.
          if (QuestConnections.NeedSaveProgress(item.type))
            task.Add("p", item.progress);
          tasks.Add(task);
        }
        dict.Add("task", tasks);

        if (state == QuestState.Complete)
        {
          dict.Add("done", string.Empty);
        }
        var rewards = new JsonArray();
        foreach (QuestReward item in this.rewards)
        {
          var reward = new JsonObject();
          reward.Add("t", item.type);
          reward.Add("i", item.itemID);
          reward.Add("c", item.itemCount);
          reward.Add("v", item.visibility);
          rewards.Add(reward);
        }
        dict.Add("rew", rewards);
        serialized = dict;
      }
      return serialized;
    }

    /// <summary>
    /// MemberwiseClone is shallow: the copy shares the tasks and rewards lists, Owner and the
    /// cached JSON with the original.
    /// </summary>
    public QuestInfo Clone()
    {
      return this.MemberwiseClone() as QuestInfo;
    }
  }

  /// <summary>
  /// Authored quest that saves only its id, its owner and its task progress. The same instance is
  /// what the lookups return and what ActiveQuests holds.
  /// </summary>
  [Serializable]
  public class PremadeQuest : QuestInfo
  {
    public byte levelNeeded = 1;
    /// <summary>
    /// IDs under this quest's owner that must already be recorded as done; checkAvaliable turns
    /// each one into a complex ID.
    /// </summary>
    public List<int> previousQuests = new List<int>();
    public List<QuestData> RequiredQuests = new List<QuestData>();

    public override QuestComplexity complex
    {
      get
      {
        return QuestComplexity.Premade;
      }
      set { }
    }

    /// <summary>
    /// Restores progress only, pairing each saved task entry with the existing task at the same
    /// index, so the authored tasks list must be at least as long as the array. Type, tasks and
    /// rewards stay as authored, and state is always set to Active.
    /// </summary>
    public override void Deserialize(JsonObject data)
    {
      if (data == null)
        return;
      serialized = data;
      ID = JSONHelper.Get<short>(data, "id", -1);
      OwnerID = JSONHelper.Get<short>(data, "ow", -1);
      object taskObjs;
      if (data.TryGetValue("task", out taskObjs))
      {
        int i = 0;
        var taskIter = (JsonArray)taskObjs;
        foreach (JsonObject taskObj in taskIter)
        {
          object progress;
          if (taskObj.TryGetValue("p", out progress))
          {
            tasks[i].progress = Convert.ToInt32(progress);
          }
          i++;
        }
      }
      state = QuestState.Active;
    }

    /// <summary>
    /// Writes id, an optional ow, and one p entry per task in task order, which is the layout
    /// Deserialize pairs by index.
    /// </summary>
    public override JsonObject Serialize()
    {
      if (serialized == null || changed)
      {
        var dict = new JsonObject();
        var tasks = new JsonArray();
        dict.Add("id", ID);
        if (OwnerID >= 0)
        {
          dict.Add("ow", OwnerID);
        }
        foreach (QuestTask item in this.tasks)
        {
          var task = new JsonObject();
          task.Add("p", item.progress);
          tasks.Add(task);
        }
        dict.Add("task", tasks);
        serialized = dict;
      }
      Debug.Log(serialized);
      return serialized;
    }
  }

  [Serializable]
  public class QuestRewardWeight
  {
    public QuestRewardType type;
    public byte itemID;
    public byte weight;
  }

  /// <summary>
  /// Base for a player's quest store under the short name qu. Subclasses supply the quest type and
  /// the target entity, while this class keeps ActiveQuests and the IDs of finished premade quests.
  /// </summary>
  public abstract class QuestManagerBasic : PlayerStoredOptional
  {
    public const string NameShort = "qu";
    public const string NameFull = "Quests";
    public PremadeQuest[] PremadeQuests = new PremadeQuest[0];
    public List<QuestInfo> ActiveQuests = new List<QuestInfo>();

    public static Action<QuestManagerBasic, QuestInfo> OnGlobalQuestNew;
    public static Action<QuestManagerBasic, QuestInfo> OnGlobalQuestComplete;
    public static Action<QuestManagerBasic, QuestInfo> OnGlobalQuestReject;
    public static Action<QuestManagerBasic> OnGlobalUpdate;

    protected Action<QuestInfo> onQuestNew;
    protected Action<QuestInfo> onQuestComplete;
    protected Action<QuestInfo> onQuestReject;
    protected Action onReady;
    protected Action onUpdate;
    protected Action onGotReward;
    protected Action onCollect;

    #region Events

    /// <summary>
    /// Each public event wraps a protected delegate field that the class invokes through Execute;
    /// removal is skipped while no handler is attached.
    /// </summary>
    public event Action OnReady
    {
      add
      {
        this.onReady += value;
      }
      remove
      {
        if (this.onReady != null)
        {
          this.onReady -= value;
        }
      }
    }
    public event Action OnUpdate
    {
      add
      {
        this.onUpdate += value;
      }
      remove
      {
        if (this.onUpdate != null)
        {
          this.onUpdate -= value;
        }
      }
    }
    public event Action OnGotReward
    {
      add
      {
        this.onGotReward += value;
      }
      remove
      {
        if (this.onGotReward != null)
        {
          this.onGotReward -= value;
        }
      }
    }
    public event Action OnCollect
    {
      add
      {
        this.onCollect += value;
      }
      remove
      {
        if (this.onCollect != null)
        {
          this.onCollect -= value;
        }
      }
    }
    public event Action<QuestInfo> OnQuestNew
    {
      add
      {
        this.onQuestNew += value;
      }
      remove
      {
        if (this.onQuestNew != null)
        {
          this.onQuestNew -= value;
        }
      }
    }
    public event Action<QuestInfo> OnQuestComplete
    {
      add
      {
        this.onQuestComplete += value;
      }
      remove
      {
        if (this.onQuestComplete != null)
        {
          this.onQuestComplete -= value;
        }
      }
    }
    public event Action<QuestInfo> OnQuestReject
    {
      add
      {
        this.onQuestReject += value;
      }
      remove
      {
        if (this.onQuestReject != null)
        {
          this.onQuestReject -= value;
        }
      }
    }

    #endregion

    public override string GetNameShort()
    {
      return NameShort;
    }

    public override string GetNameFull()
    {
      return NameFull;
    }

    public abstract QuestType GetQuestType();
    public abstract EntityBase GetTarget(QuestInfo _quest = null);
    /// <summary>
    /// isReady and hideQuests are opposites around appearLevel: at level 4 with appearLevel 5,
    /// quests are hidden and isReady is false.
    /// </summary>
    public virtual bool isReady
    {
      get
      {
        return Player.level >= appearLevel;
      }
    }
    public virtual bool hideQuests
    {
      get
      {
        return Player.level < appearLevel;
      }
    }
    public int appearLevel;

    /// <summary>
    /// Complex IDs of premade quests that were completed, or rejected through tryReject.
    /// checkAvaliable skips these quests, and this list is all that Serialize saves.
    /// </summary>
    protected List<int> completePremades = new List<int>();

    protected JsonObject serialized;
    protected bool changed;

    /// <summary>
    /// Appends to completePremades, so BeforeDeserialize must clear it first. Active quests are not
    /// read here; they are added through LoadQuest.
    /// </summary>
    public override void Deserialize(JsonObject _data)
    {
      changed = false;
      serialized = _data;
      var completes = JSONHelper.Get<JsonArray>(_data, "cmp", null);
      if (completes != null)
      {
        foreach (var completeObj in completes)
        {
          this.completePremades.Add(completeObj.Cast<int>(0));
        }
      }
    }

    public void changeMade()
    {
      this.changed = true;
    }

    public override JsonObject Serialize()
    {
      if (serialized == null || this.changed)
      {
        serialized = new JsonObject();
        var arr = new JsonArray();
        foreach (var comp in completePremades)
        {
          arr.Add(comp);
        }
        serialized.Add("cmp", arr);
      }
      return serialized;
    }

    /// <summary>
    /// Empties both lists, because Deserialize and LoadQuest only append to them.
    /// </summary>
    public override void BeforeDeserialize()
    {
      ActiveQuests.Clear();
      completePremades.Clear();
    }

    /// <summary>
    /// Chains each local quest event to its static global hook and then to onUpdate, which raises
    /// OnGlobalUpdate. Handlers subscribed before Awake run ahead of these.
    /// </summary>
    protected virtual void Awake()
    {
      onQuestNew += (QuestInfo _info) =>
      {
        OnGlobalQuestNew.Execute(this, _info);
        onUpdate.Execute();
      };

      onQuestComplete += (QuestInfo _info) =>
      {
        OnGlobalQuestComplete.Execute(this, _info);
        onUpdate.Execute();
      };

      onQuestReject += (QuestInfo _info) =>
      {
        OnGlobalQuestReject.Execute(this, _info);
        onUpdate.Execute();
      };


      onUpdate += () => { OnGlobalUpdate.Execute(this); };
    }

    protected virtual void OnDestroy()
    {
    }

    public PremadeQuest getQuestByID(int id)
    {
      foreach (PremadeQuest q in this.PremadeQuests)
      {
        if (q.ID == id)
          return q;
      }

      return null;
    }

    public int getQuestPos(int id)
    {
      for (int i = 0; i < this.PremadeQuests.Length; i++)
      {
        if (this.PremadeQuests[i].ID == id)
          return i;
      }

      return -1;
    }

    /// <summary>
    /// The quest is removed and QuestConnections is told before onQuestComplete fires, so listeners
    /// see it already gone from ActiveQuests. Always returns true.
    /// </summary>
    public virtual bool complete(QuestInfo quest)
    {
      if (quest is PremadeQuest)
      {
        this.completePremades.Add((quest as PremadeQuest).ComplexID);
      }
      this.ActiveQuests.Remove(quest);
      QuestConnections.SetDone(quest);
      this.changed = true;
      this.onQuestComplete.Execute(quest);
      return true;
    }

    /// <summary>
    /// Returns false unless the quest is ready. A rejected premade is recorded like a completed
    /// one, so it is not offered again.
    /// </summary>
    public virtual bool tryReject(QuestInfo quest)
    {
      if (!quest.ready)
        return false;
      if (quest is PremadeQuest)
      {
        this.completePremades.Add((quest as PremadeQuest).ComplexID);
      }
      this.changed = true;
      this.forceReject(quest);
      return true;
    }

    /// <summary>
    /// onQuestReject fires while the quest is still in ActiveQuests. When this is called directly,
    /// nothing is recorded in completePremades and changed is not set.
    /// </summary>
    public virtual void forceReject(QuestInfo quest)
    {
      this.onQuestReject.Execute(quest);
      QuestConnections.SetDone(quest);
      this.ActiveQuests.Remove(quest);
    }

    /// <summary>
    /// If the owner is found in GeneratorDatabase, the quest is searched in that generator's list
    /// by the low 16 bits, and a miss returns null without trying the local list. Otherwise the
    /// manager's own quests are compared against the whole value, which for ownerless IDs is the
    /// plain ID.
    /// </summary>
    public PremadeQuest getPremadeById(int _complexID)
    {
      int ownerID = QuestInfo.GetOwnerID(_complexID);
      if (ownerID >= 0)
      {
        var generator = GeneratorDatabase.instance[ownerID];
        if (generator != null)
        {
          int questID = QuestInfo.GetQuestID(_complexID);
          return generator.PremadeQuests.Find(t => t.ID == questID);
        }
      }
      foreach (PremadeQuest preQ in PremadeQuests)
      {
        if (preQ.ID == _complexID)
          return preQ;
      }
      return null;
    }

    /// <summary>
    /// Requires a high enough player level, a quest that is neither recorded as done nor already
    /// active, each previous quest done, and each required quest playing or complete. For example,
    /// previousQuests [2] with OwnerID 3 needs (4 &lt;&lt; 16) | 2 = 262146 in completePremades.
    /// </summary>
    public bool checkAvaliable(PremadeQuest quest)
    {
      if (Mimenia.SDK.Player.Current.level < quest.levelNeeded || this.completePremades.Contains(quest.ComplexID) || this.ActiveQuests.Contains(quest))
        return false;
      foreach (int req in quest.previousQuests)
      {
        if (!this.completePremades.Contains(PremadeQuest.MakeComplexID(req, quest.OwnerID)))
          return false;
      }
      foreach (var req in quest.RequiredQuests)
      {
        if (!Mimenia.SDK.Player.Current.Quests.IsPlayingOrComplete(req))
          return false;
      }
      return true;
    }

    /// <summary>
    /// The first available quest in list order wins. The shared PremadeQuest itself is returned,
    /// and onQuestNew listeners run before it is added to ActiveQuests.
    /// </summary>
    protected QuestInfo GetPremade(IList<PremadeQuest> _quests)
    {
      foreach (PremadeQuest quest in _quests)
      {
        if (!checkAvaliable(quest))
          continue;
        quest.state = QuestState.Active;
        quest.complex = QuestComplexity.Premade;
        this.onQuestNew.Execute(quest);
        this.ActiveQuests.Add(quest);
        return quest;
      }
      return null;
    }

    /// <summary>
    /// The generator's own premade quests take priority over the manager's list.
    /// </summary>
    protected virtual QuestInfo GetPremade(GeneratorData genData)
    {
      var res = GetPremade(genData.PremadeQuests);
      if (res != null)
        return res;
      return GetPremade(PremadeQuests);
    }

    public virtual QuestInfo GenerateQuest(GeneratorData genData)
    {
      {
        var premade = GetPremade(genData);
        if (premade != null)
          return premade;
      }
      QuestInfo res = new QuestInfo();
      res.type = genData.Category;
      GeneratorDatabase.CategorySettings cat = GeneratorDatabase.instance.categorySettings.Find(e => e.category == genData.Category);
      List<QuestTask> tasks = new List<QuestTask>();
      // Integer Random.Range excludes its upper bound, hence the +1: min 1 and max 3 give 1 to 3
      // tasks.
      byte count = (byte)UnityEngine.Random.Range(cat.minElements, cat.maxElements + 1);

      // Picked IDs are removed from this copy, so no item repeats within a quest. Tasks keep
      // itemCount 1, and fewer than count are made if the pool runs out.
      List<int> itemIDs = new List<int>(genData.taskItemIDs);
      for (int i = 0; i < count && itemIDs.Count > 0; i++)
      {
        int randID = UnityEngine.Random.Range(0, itemIDs.Count);
        var questTask = new QuestTask
        {
          itemID = itemIDs[randID]
        };
        itemIDs.RemoveAt(randID);
        questTask.type = cat.taskType;
        tasks.Add(questTask);
      }
      res.tasks = tasks.ToList();
      List<QuestReward> rewards = new List<QuestReward>();
      // bonusProb acts as a percentage: a value of 25 passes rolls 0 to 24, a one-in-four chance.
      if (UnityEngine.Random.Range(0, 100) < cat.bonusProb)
      {
        // Each unlocked special reward index is repeated weight times, so a uniform pick becomes
        // weighted. Weights 2 and 1 give [0, 0, 1], a two-thirds chance for the first.
        List<byte> specRewardsIDs = new List<byte>();
        for (byte i = 0; i < genData.specialRewards.Length; i++)
        {
          if (QuestConnections.CheckRewardUnlock(genData.specialRewards[i]))
          {
            for (byte j = 0; j < genData.specialRewards[i].weight; j++)
            {
              specRewardsIDs.Add(i);
            }
          }
        }
        if (specRewardsIDs.Count > 0)
        {
          var reward = new QuestReward();
          var rew = genData.specialRewards[specRewardsIDs[UnityEngine.Random.Range(0, specRewardsIDs.Count)]];
          reward.type = rew.type;
          reward.itemID = rew.itemID;
          reward.itemCount = 1;
          reward.visibility = cat.showSpecReward;
          rewards.Add(reward);
        }
      }
      res.rewards = rewards.ToList();
      QuestConnections.CountBasicRewards(res, cat);
      // Here the quest joins ActiveQuests before onQuestNew fires, unlike in GetPremade.
      ActiveQuests.Add(res);
      onQuestNew.Execute(res);
      return res;
    }

    public virtual void AddQuest(QuestInfo _info)
    {
      QuestConnections.CountBasicRewards(_info, GeneratorDatabase.instance.categorySettings.Find(e => e.category == _info.type));
      this.ActiveQuests.Add(_info);
      this.onQuestNew.Execute(_info);
    }

    /// <summary>
    /// Returns the first active quest, in list order, that has a task for this item, or null.
    /// </summary>
    public QuestInfo FindQuest(ItemData _item)
    {
      foreach (var quest in ActiveQuests)
      {
        foreach (var task in quest.tasks)
        {
          if (task.itemID == _item.id)
          {
            return quest;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// A non-negative id marks a premade quest: it is resolved as a complex ID and the shared
    /// instance is updated in place. Generated quests keep ID -1 and become new QuestInfo objects.
    /// No quest events fire while loading.
    /// </summary>
    public virtual QuestInfo LoadQuest(JsonObject questData)
    {
      object preId;
      if (questData.TryGetValue("id", out preId) && Convert.ToInt32(preId) >= 0)
      {
        PremadeQuest preQuest = getPremadeById(Convert.ToInt32(preId));
        if (preQuest == null)
        {
          // An unknown premade is logged and null is returned without adding anything.
          Debug.LogError("Premade quest not found");
          return null;
        }
        preQuest.Deserialize(questData);
        ActiveQuests.Add(preQuest);
        return preQuest;
      }
      else
      {
        var quest = new QuestInfo();
        quest.Deserialize(questData);
        ActiveQuests.Add(quest);
        return quest;
      }
    }


  }

}
