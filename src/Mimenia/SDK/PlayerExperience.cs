/*
 * Holds per-level tuning and turns accumulated experience items into levels. Levels are 1-based,
 * so entry level-1 holds the experience needed to leave that level. check spends experience and
 * grants rewards while the threshold is met, and the extension methods report how much experience
 * is still missing.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using UnityEngine;

namespace Mimenia.SDK {
	[Serializable]
	public class SingleLevedData {
		public int tutorialQuests, easyQuests, experience = 100;
		public float challengeChance = 0.05f;
		public List<Item> reward = new List<Item> ();
	}

	public class PlayerExperience : MonoBehaviour {
		public SingleLevedData[] levels;
		public static PlayerLevelHandler LevelUpEvent;

		public static PlayerExperience instance {
			get { return DataManager.levelData; }
		}

		public static int maxExp {
			// Gives -1 once the level reaches the array length, which stops check at the top
			// level.
			get { return Player.Current.level >= instance.levels.Length ? -1 : instance.levels[Player.Current.level - 1].experience; }
		}

		public static void check () {
			int _maxExp = maxExp;

			int _id = ItemDatabase.instance.expId;

			// Example: level 1, threshold 100, 250 experience. 100 is removed, the reward at index
			// 1 (the entry of the level being reached) is added, the level becomes 2, and the loop
			// repeats with the level-2 threshold. A threshold of 0 or -1 ends the loop.
			while (_maxExp > 0 && Player.Current.Items.ItemCount (_id) >= _maxExp) {
				Player.Current.Items.RemoveItem (_id, _maxExp);
				Player.Current.Items.AddItems (instance.levels[Player.Current.level].reward);
				Player.Current.level++;
				_maxExp = maxExp;
			}
		}

		public static List<Item> BasicReward (int level) {
			List<Item> list = new List<Item> ();

			list.Add (new Item (ItemDatabase.instance.basicCurrencyId, 0));
			list.Add (new Item (ItemDatabase.instance.bankCurrencyId, 0));

			// Levels outside 1..Length get both currencies at count 0.
			if (level < 1 || level > instance.levels.Length)
				return list;

			foreach (Item it in list) {
				Item levelReward = instance.levels[level - 1].reward.Find (_r => _r.id == it.id);
				if (levelReward != null)
					it.Count = levelReward.Count;
			}

			return list;
		}
	}

	public static class _PlayerExperience {
		public static int ExpNeedToLevel (this Player _player) {
			return !PlayerExperience.instance.levels.IsInRange (_player.level - 1)
				? 0
				: PlayerExperience.instance.levels[_player.level - 1].experience -
				  (int) _player.Items.Experience.Count;
		}

		public static int ExpNeedToLevel (this Player _player, int _level) {
			if (_player.level >= _level)
				return 0;

			int _necessary = 0;
			// Sums the thresholds from the current level up to the one before the target; e.g.
			// going from 2 to 4 adds entries 1 and 2. It then subtracts the experience held, never
			// going below 0.
			for (int _i = _player.level - 1; _i < _level - 1; _i++) {
				if (PlayerExperience.instance.levels.IsInRange (_i))
					_necessary += PlayerExperience.instance.levels[_i].experience;
			}

			return Mathf.Max (_necessary - (int) _player.Items.Experience.Count, 0);
		}

		public static void LevelUp (this Player _player) {
			// Only adds the missing experience; the level itself is raised by check.
			_player.Items.AddItem (_player.Items.Experience.id, _player.ExpNeedToLevel ());
		}
	}
}
