/*
 * Runs the boat orders. While the ship is docked, the player fills up to nine crates, three slots
 * per item kind; each filled crate pays its own reward, and a bonus follows once every crate is
 * done. currentTimer holds the cycle as a signed deadline: a positive value means the ship is
 * docked until that time, a negative value means it is away until the absolute value, and Update
 * flips between the two when the deadline passes. GenerateQuests builds the next crate set
 * whenever no crate remains, and checkAllComplete ends a visit early by sending the ship off.
 * Nothing runs until TryRepair succeeds.
 */
using System;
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
	public class QuestManagerBoat : QuestManagerBasic {
        public const string NameShort = "bq";
        public const string NameFull = "BoatQuests";

        /// <summary>
        /// Number of item kinds per visit, and also the slot width per kind: slot kind*3+n holds
        /// the n-th crate of a kind, so three kinds fill the nine slots.
        /// </summary>
        private const int differentItems = 3;

		[SerializeField] private int initialCrates;
		[SerializeField] private List<int> crateUpgrades;
		public Action onFullLoad;
		[SerializeField] private int taskRegenTime;
		[SerializeField] private int taskActiveTime;
		/// <summary>
		/// One and a half days in seconds: 86400 + 43200 = 129600.
		/// </summary>
		public int timeToBuild = 60 * 60 * 24 * 1 + 60 * 60 * 12;

        public Item[] RepairItems;
		public static event Action<QuestManagerBoat> OnRepaired;

        //SerializedObject

        public override string GetNameShort() {
            return NameShort;
        }

        public override string GetNameFull() {
            return NameFull;
        }

        public override QuestType GetQuestType() {
            return QuestType.Boat;
        }

        //eo SerializedObject

        public override bool isReady
        {
            get
            {
                // Crates can be filled only during a docked window, while the ship is available
                // and the boat is repaired.
                return currentTimer > 0 && Boat.instance.available && IsRepaired;
            }
        }

        public override bool hideQuests
        {
            get
            {
                return this.Player.level < appearLevel || !isReady;
            }
        }

        /// <summary>
        /// Uses the same scheme as the board's task count: initialCrates plus one for each upgrade
        /// level reached, with crateUpgrades sorted in Awake.
        /// </summary>
        public int CrateCount {
			get {
				if (Player.Current.level < appearLevel) {
					return 0;
				}

				int count = initialCrates;

				for(int i = 0; i < crateUpgrades.Count && crateUpgrades[i] <= Player.Current.level; i++) {
					count++;
				}

				return count;
			}
		}

		/// <summary>
		/// Crates each kind starts with: CrateCount / 3, at least 1 and at most 3. Example: 7
		/// crates give 2 per kind.
		/// </summary>
		public int MinCrates {
			get {
				return Mathf.Min(differentItems, Mathf.Max(CrateCount / differentItems, 1));
			}
		}

        public List<QuestReward> Bonus = new List<QuestReward>();

        /// <summary>
        /// Counts filled slots; empty slots are stored as null.
        /// </summary>
        private int ActiveQuestCount () {
            int act = 0;

            foreach (QuestInfo info in ActiveQuests)
                if (info != null)
                    act++;

            return act;
        }

		[NonSerialized]
		public long currentTimer = -1;
		public bool IsRepaired { get; private set; }

		/// <summary>
		/// When the items can't be taken from the inventory, a payment prompt opens and this call
		/// returns false. A successful payment calls back with _forced, which marks the boat
		/// repaired without taking the items again.
		/// </summary>
		public bool TryRepair (bool _forced = false) {
			if (IsRepaired) {
				return true;
			}

			if (!Player.Items.RemoveItems(RepairItems) && !_forced) {
				Payment.Pay (RepairItems, () => { TryRepair (true); }, null, null, "Repair: Boat");

				return false;
			}

			IsRepaired = true;
			changed = true;
			OnRepaired.Execute(this);
			onUpdate.Execute();

			return true;
		}

		public void GenerateQuests () {
			if (Player.level < appearLevel) {
				return;
			}

			// Each kind comes from a different Boat generator, which is removed from the list once
			// used, so fewer than three generators abort generation.
			List<DatabaseEntry> generators = GeneratorDatabase.instance.GetByCategory(QuestType.Boat);

            if (generators.Count < differentItems) {
                Debug.LogError("Error! Boat generators not found!");
                return;
            }

            // Nine slots, all null until filled. The first crate of each kind is generated and the
            // rest are clones of it.
            ActiveQuests = new List<QuestInfo>() { null, null, null, null, null, null, null, null, null };
			int minCrateCount = MinCrates;

			for (int i = 0; i < differentItems; i++) {
				int index = UnityEngine.Random.Range(0, generators.Count);

				ActiveQuests[i * differentItems] = GenerateQuest(generators[index] as GeneratorData);
				generators.RemoveAt(index);

				for (int j = 1; j < minCrateCount; j++) { //bc i already have 1
					ActiveQuests[i * differentItems + j] = (ActiveQuests[i * differentItems]).Clone();
				}
			}

            //how many boxes i already have
            int totalBoxes = minCrateCount * differentItems;
            //how many boxes i can have
            int extraBoxes = CrateCount - totalBoxes;

            //how many boxes of each type do i have
            List<int> state = new List<int>() { minCrateCount, minCrateCount, minCrateCount };

            //filling availabe slots without overfill
            while (extraBoxes > 0 && totalBoxes < 9) {
				// Spreads the remaining crates over random kinds that still have room. A pick of a
				// full kind just retries, and the loop still ends because totalBoxes under 9 means
				// some kind has room. Example: CrateCount 7 gives 2 per kind, 6 crates, and one
				// extra clone for a random kind. When CrateCount is under 3 the loop never runs
				// and each kind still gets one crate.
				int r = UnityEngine.Random.Range(0, differentItems);

				if (state[r] < 3) {
					ActiveQuests[r * differentItems + state[r]] = (ActiveQuests[r * differentItems]).Clone();
					state[r]++;
					extraBoxes--;
					totalBoxes++;
				}
			}

			// Every visit carries the same bonus: 100 of the expId item.
			Bonus.Clear();
			QuestReward exp = new QuestReward ();
			exp.type = QuestRewardType.Items;
			exp.itemID = ItemDatabase.instance.expId;
			exp.itemCount = 100;
			Bonus.Add(exp);


			// Raised once with null after the whole set is built. The clones raise nothing, while
			// each generated quest already raised onQuestNew inside GenerateQuest.
			onQuestNew.Execute((QuestInfo)null);
		}

		private void Update()
        {
            // Waits while the current deadline lies ahead, while the player is below appearLevel,
            // or until the boat is repaired.
            if (!Player.Current.Loaded ||
                Mathf.Abs(currentTimer) > Clocks.time ||
                Player.Current.level < appearLevel || !IsRepaired) {
                return;
            }

            // A positive deadline that has passed ends the docked window: crates and bonus are
            // removed and the ship stays away for taskRegenTime. Otherwise the away time is over
            // and the ship is summoned for taskActiveTime.
            if (currentTimer > 0) {
                ActiveQuests.Clear();
                Bonus.Clear();
                currentTimer = -(Clocks.time + taskRegenTime);

			}
            else {
                currentTimer = Clocks.time + taskActiveTime;
                Boat.instance.Summon(() => {
                    onUpdate.Execute();
                }, 1);
            }
            changed = true;

			// Clearing on departure empties every slot, so the next set is generated at once,
			// while the ship is still away.
			if (ActiveQuestCount() <= 0) {
				GenerateQuests();
			}
		}

		/// <summary>
		/// Each crate pays its item rewards immediately; checkAllComplete may then close the visit.
		/// </summary>
		public override bool complete (QuestInfo quest)
		{
			List<Item> reward = new List<Item>();

            foreach (QuestReward r in quest.rewards) {
				if (r.type == QuestRewardType.Items) {
					reward.Add(new Item (r.itemID, r.itemCount));
				}
			}

			Player.Current.Items.AddItems(reward, null, ProcessMethod.NoCheck, DisplayType.Normal);
			quest.SetComplete();
			changed = true;

			onQuestComplete.Execute(quest);
			checkAllComplete();

			return true;
		}

		/// <summary>
		/// Cuts the away time short; it does nothing while the ship is docked.
		/// </summary>
		public void SummonBoatNow () {
			if (currentTimer < 0) {
				currentTimer = Clocks.time + taskActiveTime;
				changed = true;

				Boat.instance.Summon(() => {
					onUpdate.Execute();
				}, 2);
			}
		}

		/// <summary>
		/// Null slots count as done. When every crate is complete, it pays the bonus, starts the
		/// away timer early, sends the ship off and builds the next set.
		/// </summary>
		public bool checkAllComplete () {
			if (ActiveQuests == null)
				return false;

			foreach (QuestInfo info in ActiveQuests)
				if (info != null && info.state != QuestState.Complete)
					return false;

			List<Item> reward = new List<Item> ();

			foreach (QuestReward rew in Bonus) {
				if (rew.type == QuestRewardType.Items) {
					reward.Add(new Item (rew.itemID, rew.itemCount));
				}
			}

			Player.Current.Items.AddItems(reward, null, ProcessMethod.NoCheck, DisplayType.Normal);
			ActiveQuests.Clear();
			Bonus.Clear();
			currentTimer = -(Clocks.time + taskRegenTime);

			Boat.instance.Send(null);

			onUpdate.Execute();
			onFullLoad.Execute();

            GenerateQuests();

			return true;
		}

		protected override void Awake()
        {
            base.Awake();
            crateUpgrades.Sort();
        }

		protected override void OnDestroy()
        {
		}

		/// <summary>
		/// Uses the same generation as the board's, without the tutorial quest or the early-level
		/// limits on items, and raises onQuestNew itself.
		/// </summary>
		public override QuestInfo GenerateQuest (GeneratorData genData) {
			QuestInfo info = new QuestInfo ();

			info.type = genData.Category;
			GeneratorDatabase.CategorySettings settings = GeneratorDatabase.instance.categorySettings.Find(e => { return e.category == genData.Category; });

			List<QuestTask> otherTasks = new List<QuestTask>();

			byte count = (byte)UnityEngine.Random.Range(settings.minElements, settings.maxElements + 1);

			List<int> itemList = new List<int>();

            itemList.AddRange(genData.taskItemIDs);
            itemList.RemoveAll(i => !ItemDatabase.instance[i].CanBeProduced(Player.Current));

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

			onQuestNew.Execute(info);
			
			return info;
		}

		public override EntityBase GetTarget (QuestInfo _quest = null)
		{
			return Player.Entities.GetEntity("Desk_ship");
		}
		
		/// <summary>
		/// Unlike the board's version, this adds the loaded quest to ActiveQuests itself, and
		/// Deserialize depends on that. A premade id that isn't found adds nothing.
		/// </summary>
		public override QuestInfo LoadQuest (JsonObject questData)
		{
			if (questData.TryGetValue("id", out var tmp) && Convert.ToInt32(tmp) >= 0) { //premade quest
				PremadeQuest premade = getPremadeById( Convert.ToInt32(tmp) );
				if (premade == null) {
					Debug.LogError("Premade quest not found");
					return null;
				}
				premade.Deserialize(questData);
				ActiveQuests.Add(premade);

				return premade;
			} else {
				QuestInfo info = new QuestInfo ();

				info.Deserialize(questData);
				ActiveQuests.Add(info);

				return info;
			}
		}

		public override JsonObject Serialize()
		{
			if (serialized == null || changed) {
				serialized = new JsonObject ();

				JsonArray act = new JsonArray ();

				foreach (QuestInfo info in ActiveQuests) {
                    // Empty slots are saved as empty objects so slot positions survive a reload.
                    act.Add(info != null ? info.Serialize() : new JsonObject());
				}

				serialized.Add("act", act);

                serialized["rep"] = IsRepaired;

                serialized.Add("time", currentTimer);

				changed = false;
			}

			return serialized;
		}

		public override void Deserialize(JsonObject _data)
		{
            // Reset first, so missing data leaves the boat unrepaired.
            IsRepaired = false;

            if (_data == null) {
				return;
			}

			if (_data.TryGetValue("act", out var tmp)) {
				JsonArray dataArr = tmp as JsonArray;

				ActiveQuests.Clear();

				foreach (JsonObject item in dataArr) {
                    // An empty object marks an empty slot and becomes null again.
                    if (item.Keys.Count > 0)
                        LoadQuest(item);
                    else
                        ActiveQuests.Add(null);
                }

                // The bonus isn't saved; it is rebuilt here the same way as in GenerateQuests.
                Bonus.Clear();
				QuestReward exp = new QuestReward ();
				exp.type = QuestRewardType.Items;
				exp.itemID = ItemDatabase.instance.expId;
				exp.itemCount = 100;
				Bonus.Add(exp);
			}

            IsRepaired = _data.Get("rep", false);

            if (_data.TryGetValue("time", out tmp)) {
				currentTimer = Convert.ToInt64(tmp);

				// A docked window that ended while the game was closed becomes an away deadline
				// counted from its end. Example: saved 1000, now 2000 and taskRegenTime 600 give
				// -1600; that deadline has also passed, so the next Update summons the ship.
				if (currentTimer > 0 && currentTimer <= Clocks.time) {
					currentTimer = -(currentTimer + taskRegenTime);
				}
			}
        }
        
    }
}
