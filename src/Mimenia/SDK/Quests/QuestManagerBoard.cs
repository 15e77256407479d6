/*
 * Runs the order board. It keeps a list of generated board quests whose size follows the player's
 * level, replaces quests that are finished, rejected or expired, and holds the items of the last
 * finished quest until they are collected. Update tops the list up to MaxTasks and swaps any quest
 * whose cooldown has passed; complete and tryReject feed that loop by replacing a quest or
 * stamping it with a cooldown. Rewards wait in pendingReward while pending is set, and
 * OnTransportArrive clears the flag so DropPendingReward can hand them over. State is saved under
 * the keys act and rew.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Serializable;
using Mimenia.SDK.Tools;

using Prime31;

namespace Mimenia.SDK.Quests
{
	public class QuestManagerBoard : QuestManagerBasic {

		public const string NameShort = "pq";
		public const string NameFull = "BoardQuests";

		[IdAttribute(typeof(GeneratorDatabase))]
		[SerializeField] private List<int> generators = new List<int>();
		[SerializeField] private int taskRegenTime = 600;
		[SerializeField] private int initialTasks;
		[SerializeField] private List<int> taskUpgrades;

		[SerializeField] private QuestInfo tutorialQuest = new QuestInfo();

		/// <summary>
		/// Items of the last completed quest that the player has not received yet; saved under rew.
		/// </summary>
		public List<Item> pendingReward = new List<Item>();
		[SerializeField] private Animator safe;

		/// <summary>
		/// Set by complete and cleared by OnTransportArrive; while it is true, DropPendingReward
		/// refuses to pay out.
		/// </summary>
		private bool pending = false;

		//SerializedObject

		public override string GetNameShort() {
			return NameShort;
		}
		
		public override string GetNameFull() {
			return NameFull;
		}

        public override QuestType GetQuestType() {
            return QuestType.Board;
        }

		//eo SerializedObject

		public int GetTaskRegenTime {
			get {
				return taskRegenTime;
			}
		}

		/// <summary>
		/// Orders can be taken only while the plane is at the airfield, on top of the base
		/// readiness checks.
		/// </summary>
		public override bool isReady {
			get {
				return Airplane.instance.available && base.isReady;
			}
		}

		/// <summary>
		/// Lifts the hold on the reward. If items are waiting and a safe is set, it also shows the
		/// safe waiting and raises onGotReward.
		/// </summary>
		public void OnTransportArrive() {
			pending = false;

			if (pendingReward.Count > 0
				&& safe != null) {

				safe.Play("wait");
				onGotReward.Execute();
			}
		}

		/// <summary>
		/// Counts initialTasks plus one for each upgrade level the player has reached; Awake sorts
		/// taskUpgrades so the loop can stop at the first level still ahead. Example: initial 3,
		/// upgrades 5, 10, 15 and player level 12 give 5. Below appearLevel the board has no tasks.
		/// </summary>
		public int MaxTasks {
			get {
				if (Player.Current.level < appearLevel) {
					return 0;
				}

				int count = initialTasks;

				for(int i = 0; i < taskUpgrades.Count && taskUpgrades[i] <= Player.Current.level; i++) {
					count++;
				}

				return count;
			}
		}

		protected override void Awake() {
			base.Awake();
			taskUpgrades.Sort();

			// Turns each return of the plane into onReady.
			Airplane.instance.onReturn += () => { onReady.Execute(); };
		}

		protected override void OnDestroy() {
			base.OnDestroy();
		}

		private void Update() {
			if (!Player.Current.Loaded) {
				return;
			}

			int maxCount = MaxTasks;

			// Adds quests until the list holds MaxTasks, each one from a generator id picked at
			// random.
			while (ActiveQuests.Count < maxCount) {
				ActiveQuests.Add(GenerateQuest(GeneratorDatabase.instance[generators[UnityEngine.Random.Range(0, generators.Count)]]));

				onQuestNew.Execute(ActiveQuests[ActiveQuests.Count - 1]);
				changed = true;
			}

			// A time above zero is the cooldown set by forceReject; once Clocks.time passes it,
			// the slot gets a fresh quest.
			for (int i = 0; i < ActiveQuests.Count; i++) {
				if (ActiveQuests[i].time > 0 && ActiveQuests[i].time < Clocks.time) {
					ActiveQuests[i] = GenerateQuest(GeneratorDatabase.instance[generators[UnityEngine.Random.Range(0, generators.Count)]]);

					onQuestNew.Execute(ActiveQuests[i]);
					changed = true;
				}
			}
		}

		/// <summary>
		/// Pays out only when no delivery is in progress and items are waiting. The items are added
		/// without checks, the list is emptied and the state is marked for saving.
		/// </summary>
		public bool DropPendingReward () {
			if (!pending
				&& pendingReward != null
				&& pendingReward.Count > 0) {

				Player.Current.Items.AddItems(pendingReward, null, ProcessMethod.NoCheck, DisplayType.Normal);
				pendingReward.Clear();
				changed = true;

				if (safe != null) {
					safe.Play("collect");
				}

				onCollect.Execute();
				return true;
			}

			return false;
		}

		public override bool complete (QuestInfo quest)
		{
			// Toggling pending around the drop pays out any reward still waiting from an earlier
			// quest before the new reward is locked behind pending.
			pending = false;
			DropPendingReward();
			pending = true;

			pendingReward.Clear();

			// Only item rewards are kept; the quest's slot then gets a new generated quest at
			// once.
			foreach (QuestReward r in quest.rewards) {
				if (r.type == QuestRewardType.Items) {
					pendingReward.Add(new Item(r.itemID, r.itemCount));
				}
			}

			if (quest is PremadeQuest) {
				completePremades.Add(quest.ID);
			}

			int index = ActiveQuests.IndexOf(quest);

			ActiveQuests[index] = GenerateQuest(GeneratorDatabase.instance[generators[UnityEngine.Random.Range (0, generators.Count)]]);

			onQuestComplete.Execute(quest);
			changed = true;
			
			return true;
		}

		/// <summary>
		/// Replaces the quest without waiting for its cooldown. When the quest is no longer in the
		/// list, the caller's index chooses the slot.
		/// </summary>
		public void SpeedUpQuest (QuestInfo quest, int index) {
			int toRefresh = ActiveQuests.IndexOf(quest) < 0 ? index : ActiveQuests.IndexOf(quest);

			QuestInfo newQuest = GenerateQuest(GeneratorDatabase.instance[generators[UnityEngine.Random.Range (0, generators.Count)]]);
			ActiveQuests[toRefresh] = newQuest;

			onQuestNew.Execute(newQuest);
			changed = true;
		}

		/// <summary>
		/// Rejecting leaves the quest in its slot but starts its cooldown; Update swaps it out once
		/// taskRegenTime seconds have passed.
		/// </summary>
		public override bool tryReject (QuestInfo quest)
		{
			if (!ActiveQuests.Contains(quest)) {
				return false;
			}

			if (quest is PremadeQuest) {
				completePremades.Add(quest.ID);
			}

			forceReject(quest);

			return true;
		}

		public override void forceReject (QuestInfo quest)
		{
			quest.time = Clocks.time + taskRegenTime;
			onQuestReject.Execute(quest);
		}

		public override QuestInfo GenerateQuest (GeneratorData genData) {
			// At exactly appearLevel the hand-written tutorial quest is returned; setting it to
			// Active stops it from being returned again.
			if (Player.Current.level == appearLevel && tutorialQuest.state == QuestState.Pending) {
				tutorialQuest.state = QuestState.Active;
				return tutorialQuest;
			}

			QuestInfo info = new QuestInfo();

			info.type = genData.Category;
			GeneratorDatabase.CategorySettings settings = GeneratorDatabase.instance.categorySettings.Find(e => { return e.category == genData.Category; });

			List<QuestTask> otherTasks = new List<QuestTask>();

			// Random.Range with ints excludes the upper bound, hence the +1. The count is also
			// capped at two more than the levels past appearLevel: at appearLevel+1 with settings
			// 1 to 4, a quest has at most 3 tasks.
			byte count = (byte)Mathf.Min(UnityEngine.Random.Range(settings.minElements, settings.maxElements + 1), Player.Current.level - appearLevel + 2);

			List<int> itemList = new List<int>();
			itemList.AddRange(genData.taskItemIDs);

			// For the first levels after the board appears, tasks ask only for producible items
			// the player already holds. If no item qualifies, any producible item is used.
			if (Player.Current.level <= appearLevel + 2) { 
				itemList.RemoveAll(i => !ItemDatabase.instance[i].CanBeProduced(Player.Current) || Player.Current.Items.ItemCount(i) < 1);

				if (itemList.Count == 0) { 
					itemList.AddRange(genData.taskItemIDs);
					itemList.RemoveAll(i => !ItemDatabase.instance[i].CanBeProduced(Player.Current));
				}
			} else {
				itemList.RemoveAll(i => !ItemDatabase.instance[i].CanBeProduced(Player.Current));
			}

			// The count can't exceed the distinct items left, because each task removes its item
			// from the list.
			count = (byte)Mathf.Min(itemList.Count, count);

			for (int i = 0;  i < count && itemList.Count > 0; i++) {
				int j = UnityEngine.Random.Range(0, itemList.Count);

				QuestTask task = new QuestTask ();

				task.itemID = itemList[j];
				itemList.RemoveAt(j);

				task.type = settings.taskType;
				otherTasks.Add(task);	
			}

			info.tasks = otherTasks.ToList();

			List<QuestReward> rewards = new List<QuestReward>();

			// bonusProb is a percentage. Each unlocked special reward's index is added weight
			// times, so weights 2 and 1 give a pool of 0, 0, 1 and a two-in-three chance for the
			// first reward, which is paid as one hidden item.
			if (UnityEngine.Random.Range(0, 100) < settings.bonusProb) {
				List<byte> possibles = new List<byte>();

				for (byte i = 0; i < genData.specialRewards.Length; i++) {
					if (QuestConnections.CheckRewardUnlock(genData.specialRewards[i])) {
						for (byte k = 0; k < genData.specialRewards[i].weight; k++)
							possibles.Add(i);
					}
				}

				if (possibles.Count > 0) {
					QuestReward randomReward = new QuestReward();
					QuestRewardWeight wr = genData.specialRewards[possibles[UnityEngine.Random.Range(0, possibles.Count)]];

					randomReward.type = wr.type;
					randomReward.itemID = wr.itemID;
					randomReward.itemCount = 1;
					randomReward.visibility = QuestRewardVisibility.Hidden;

					rewards.Add(randomReward);
				}
			}

			info.rewards = rewards.ToList();
			info.state = QuestState.Active;

			QuestConnections.CountBasicRewards(info, settings);

			return info;
		}
		
		public override EntityBase GetTarget (QuestInfo _quest = null)
		{
			return Player.Entities.GetEntity("Desk_plane");
		}
		
		public override QuestInfo LoadQuest (JsonObject questData)
		{
			if (questData.TryGetValue("id", out var tmp) && Convert.ToInt32(tmp) >= 0) { //premade quest
				PremadeQuest premade = getPremadeById( Convert.ToInt32(tmp) );
				if (premade == null) {
					Debug.LogError("Premade quest not found");
					return null;
				}
				premade.Deserialize(questData);
				premade.state = QuestState.Active;

				return premade;
			} else {
				QuestInfo info = new QuestInfo ();

				info.Deserialize(questData);
				info.state = QuestState.Active;

				return info;
			}
		}

		public override JsonObject Serialize()
		{
			// Rebuilds the JSON only when nothing is cached or something changed; otherwise it
			// returns the cached object.
			if (serialized == null || changed) {
				serialized = new JsonObject ();

				JsonArray act = new JsonArray ();

				foreach (QuestInfo info in ActiveQuests) {
					act.Add(info.Serialize());
				}

				serialized.Add("act", act);

				// rew is written only when items are waiting, so a missing key leaves
				// pendingReward untouched on load.
				if (pendingReward != null && pendingReward.Count > 0) {
					JsonArray arr = new JsonArray();

					foreach (Item item in pendingReward) {
						arr.Add(item.Serialize());
					}

					serialized.Add("rew", arr);
				}

				changed = false;
			}

			return serialized;
		}

		public override void Deserialize(JsonObject _data)
		{
			if (_data == null) {
				return;
			}

			if (_data.TryGetValue("act", out var tmp)) {
				JsonArray dataArr = tmp as JsonArray;

				ActiveQuests.Clear();

				// Loaded quests beyond the current MaxTasks are dropped; the check runs after each
				// add.
				int maxTasks = MaxTasks;
				foreach (JsonObject item in dataArr) {
					ActiveQuests.Add(LoadQuest(item));

					if (ActiveQuests.Count >= maxTasks) {
						break;
					}
				}
			}

			if (_data.TryGetValue("rew", out tmp)) {
				JsonArray dataArr = tmp as JsonArray;

				pendingReward.Clear();

				foreach (JsonObject item in dataArr) {
					pendingReward.Add(new Item(item));
				}

				// Going through OnTransportArrive also clears pending, so a reward loaded from the
				// save can be collected.
				StartCoroutine(DelayedCall());
			}
		}

		private IEnumerator DelayedCall() { //because quest manager should deserialize itself after initialization
			yield return null;
			yield return null;
			OnTransportArrive();
		}
    }
}
