/*
 * A tutorial action that shows a localized dialog through UITutorialInterface and then finishes
 * either at once or after the player continues. With HideNextButton set, the window opens with no
 * continue callback and the action completes immediately, leaving the window open. With DoNotWait
 * set, the window shows and the action also completes immediately. Otherwise OnNext is both the
 * continue callback and a handler on the window's closed event, and the camera is limited to the
 * next button until End undoes both.
 */
using UnityEngine;
using Mimenia.SDK.GUI;

namespace Mimenia.SDK.Tutorial {
    [System.Serializable]
	public class TutorialStageDialog : TutorialAction {

		public const string Name = "Windows/Dialog";
		public const string Description = "Отображает диалоговое окно.";

		public StringLocale Text = new StringLocale(string.Empty);

		[Tooltip("Если задано, то кнопка Продолжить будет скрыта, туториал сразу перейдет к следующему шагу, и окно останется открытым")]
		public bool HideNextButton;
		[Tooltip("Позиция окна диалога на экране")]
		public UITutorialInterface.TutorialPosition Position;
		[Tooltip("Не ждать пока пользователь нажмёт на кнопку - сразу переходить к следующему этапу. Кнопка остается только чтобы закрыть окно.")]
        public bool DoNotWait;

        [HideInInspector]
        public GameObject SpeakerObject = null;

		protected override string Autoname() {
			return _StringLocale.IsAssigned(Text) ? "Dialog: "+Text.Tag : base.Autoname();
		}

        public override int GetCost() {
            // Costs 1 only when the step waits for player input. Either flag that lets it complete
            // at once makes it cost 0.
            return (HideNextButton || DoNotWait) ? 0 : 1;
        }

		protected override void Begin() {
            if (!HideNextButton) {
                UITutorialInterface.Show((string)Text, (DoNotWait ? null : new System.Action(OnNext)), Position, DoNotWait, SpeakerObject);
                if (DoNotWait) {
                    Complete();
                } else {
                    // Closing the window by any route also calls OnNext, so the step completes
                    // just as it would from the continue button.
                    GUIManager.Instance.GetWindow<UITutorialInterface>().OnThisClosed += OnNext;
                    GameCamera.Allow(this, GameCamera.Restrictions.None, null, UITutorialInterface.NextButton.gameObject);
                }
			} else {
                UITutorialInterface.Show((string)Text, null, Position, false, SpeakerObject);
				Complete();
			}
		}

		private void OnNext() {
			Complete();
		}

		protected override void End() {
            GameCamera.Disallow(this);
            // End runs for every branch, so this can remove a handler that was never added.
            // Removing an absent delegate from a C# event does nothing.
            GUIManager.Instance.GetWindow<UITutorialInterface>().OnThisClosed -= OnNext;
		}
	}
}
