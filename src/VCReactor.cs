/*
 * Base for components that react once a loaded player crosses TargetVersion. Subscription follows
 * the enabled state, so overrides of OnEnable and OnDisable must call base.
 */
using UnityEngine;

public abstract class VCReactor : MonoBehaviour {
	public GameVersion TargetVersion = GameVersion.Current;

	#region Events

	protected virtual void OnEnable () {
		Mimenia.SDK.Player.OnVersionChanged += CallVersionChanged;
	}

	protected virtual void OnDisable () {
		Mimenia.SDK.Player.OnVersionChanged -= CallVersionChanged;
	}

	private void CallVersionChanged (Mimenia.SDK.Player _player, GameVersion _gameVersion) {
		// Example: target 3, loaded 2, running 3 fires; loaded 3, or running 2, does not.
		if (_gameVersion < TargetVersion && GameVersion.Current >= TargetVersion) {
			OnVersionChanged (_player);
		}
	}

	protected virtual void OnVersionChanged (Mimenia.SDK.Player _player) { }

	#endregion
}
