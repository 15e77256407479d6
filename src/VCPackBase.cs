/*
 * Serializable settings pack that is applied when a player's saved version is older than UpdateTo.
 */
using System;
using UnityEngine;

[Serializable]
public class VCPackBase {
	public GameVersion UpdateTo = GameVersion.Current;
}
