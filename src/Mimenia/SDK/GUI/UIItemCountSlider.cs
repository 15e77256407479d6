/*
 * Turns the experience bar into a level-aware view. Init draws it without animation from the
 * player's experience, level and PlayerExperience.maxExp. Setting Value ignores the given number
 * and rereads experience. It then either animates to that experience or fills to the maximum
 * first, or it calls Overval, which starts the new level's range and raises LevelUpEvent when the
 * level changed.
 */
using System;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Object = UnityEngine.Object;

namespace Mimenia.SDK.GUI
{
	public class UIItemCountSlider : UIValueSlider
	{
		public static event Action<Item> OnAnimationEnd;

		[SerializeField]
		private Text levelText;
		int level;
		int overval = -1;

		void Overval()
		{
			maxValue = PlayerExperience.maxExp;
			// A negative maxExp makes the current experience the maximum; otherwise the count
			// restarts from zero.
			if (maxValue < 0) {
				maxValue = (int)Player.Current.Items.Experience.Count;
			}
			else {
				cCount = 0;
			}
			newval = overval;

			if (level != Player.Current.level) {
				level = Player.Current.level;
			levelText.text = level.ToString();
				SetWithoutAnimation(newval, maxValue);
			if (PlayerExperience.LevelUpEvent != null)
				PlayerExperience.LevelUpEvent();
			}
			GetComponent<ResourceIndicator>().FinalPulseAnimation(1f);
		}

		public override int Value {
			get {
				return cCount;
			}

			set {

				overval = (int)Player.Current.Items.Experience.Count;

				// Example with maximum 100: bar at 100 and experience 30 runs Overval; bar at 60
				// and experience 150 runs Overval; bar at 40 and experience 70 animates to 70.
				if (overval <= cCount && overval <= maxValue) {
				if (cCount >= maxValue) {
					Overval();
				}
				else if(level != Player.Current.level)
				{
					newval = maxValue;
				}
					
				} else if (overval > maxValue) {
				Overval ();
			} else {
					newval = overval;
				}

				base.Value = newval;
			}
		}

		public void Init()
		{
			newval = (int)Player.Current.Items.Experience.Count;
			int maxValue;

			if(PlayerExperience.maxExp > 0)
			{
				maxValue = PlayerExperience.maxExp;
			}
			else
			{
				maxValue = this.maxValue = (int)Player.Current.Items.Experience.Count;
			}
			level = Player.Current.level;
			levelText.text = level.ToString();
			SetWithoutAnimation(newval, maxValue);
		}

		protected override void AnimationFinish()
		{
			if (level != Player.Current.level) {
				cCount = maxValue;
				Value = overval;
			}
			OnAnimationEnd.Execute(Player.Current.Items.Experience);
			base.AnimationFinish();
		}
		
	}
}
