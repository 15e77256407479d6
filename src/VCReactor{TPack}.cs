/*
 * Works like VCReactor, but each version change calls OnVersionChanged unconditionally and then
 * applies, in array order, every pack whose UpdateTo is above the player's loaded version and not
 * above the running one.
 */
using UnityEngine;

public abstract class VCReactor<TPack> : MonoBehaviour where TPack : VCPackBase {
	public TPack[] Packs = new TPack[0];

	#region Events

	protected virtual void OnEnable () {
		Mimenia.SDK.Player.OnVersionChanged += CallVersionChanged;
	}

	protected virtual void OnDisable () {
		Mimenia.SDK.Player.OnVersionChanged -= CallVersionChanged;
	}

	private void CallVersionChanged (Mimenia.SDK.Player _player, GameVersion _gameVersion) {
		OnVersionChanged ();

		foreach (var _pack in Packs) {
			// Compares against the player's VersionLoaded, not the passed version. Example: loaded
			// 1, running 3: packs for 2 and 3 apply, the pack for 1 does not.
			if (Mimenia.SDK.Player.VersionCurrent >= _pack.UpdateTo &&
			    _player.VersionLoaded < _pack.UpdateTo) {
				ApplyPack (_player, _pack);
			}
		}
	}

	protected virtual void OnVersionChanged () { }

	protected virtual void ApplyPack (Mimenia.SDK.Player _player, TPack _pack) { }

	#endregion
}
