/*
 * Switches the viewed player between the home player and visited friends. LoadFriend and
 * ReturnHome save the current player, queue the viewed one for unloading and start the new load. A
 * one-shot OnBeforeLoad handler unloads the queue once the next load begins, and a failed load
 * shows an error and goes home.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using UnityEngine;

public class Players : MonoBehaviour {
	private static Players Instance;
	private static Player player;

	private void Awake () {
		Instance = this;
		player = Player.Current;
	}

	private static List<Player> playersToUnload = new List<Player> ();

	public static void LoadFriend (string _id, string name = null) {
		Player.Current.Save ();
		playersToUnload.Add (player);

		// Removing first keeps a single subscription if several loads start before one begins.
		Player.OnBeforeLoad -= OnBeforeLoad;
		Player.OnBeforeLoad += OnBeforeLoad;

		player = Player.Create ();
		player.name = name ?? _id;
		Instance.StartCoroutine (WaitForLoad (player.Load (_id)));
	}

	public static void LoadFriend (SocialManager.SocialData pFriend) {
		LoadFriend (pFriend.id, pFriend.name);
	}

	private static void OnBeforeLoad (Player _player, bool _isFirstLoad) {
		Player.OnBeforeLoad -= OnBeforeLoad;
		Unload ();
	}

	public static void ReturnHome () {
		// Nothing to do when the viewed player is already the current one.
		if (player != null && player.IsCurrent ()) return;
		Player.Current.Save ();
		playersToUnload.Add (player);
		Player.OnBeforeLoad -= OnBeforeLoad;
		Player.OnBeforeLoad += OnBeforeLoad;

		player = Player.Current;
		player.SetEnabled (true);
		Instance.StartCoroutine (WaitForLoad (player.Load (null)));
	}

	private static IEnumerator WaitForLoad (Coroutine _loadingRoutine) {
		yield return _loadingRoutine;

		if (!player.Loaded) {
			SoaringText.instance.Init ("friendError");
			ReturnHome ();
		}
	}

	private static void Unload () {
		if (playersToUnload.Count == 0)
			return;

		foreach (var _player in playersToUnload) {
			if (_player == null)
				continue;

			_player.SetEnabled (false);

			// The current player is only disabled, never destroyed; garbage collection runs a
			// second later.
			if (!_player.IsCurrent ())
				Destroy (_player.gameObject);
		}

		playersToUnload.Clear ();

		Player.Current.CallTimeout (GC.Collect, 1f);
	}
}
