/*
 * Wraps Unity's Application.Quit so callers can close the game.
 */
using UnityEngine;

namespace Mimenia.SDK.Tools
{
	public static class NativeTools
	{
		public static void QuitApplication()
		{
			Application.Quit();
		}
	}
}
