/*
 * Shows or hides a border object from the state of the zones it depends on. It listens to each
 * dependency's unlock event and stays active while at least one dependency's object is active,
 * that is, still shown as a frontier.
 */
using UnityEngine;

[SelectionBase]
public class AreaBorder : MonoBehaviour {
	public Area[] Dependencies = new Area[0];

	private void Awake () {
		if (Dependencies != null) {
			for (int i = Dependencies.Length - 1; i >= 0; i--) {
				if (Dependencies[i] != null) {
					Dependencies[i].OnUnlocked += Check;
				}
			}
		}
	}

	/// <summary>
	/// Removes the same handlers, so zones that outlive this border stop calling it.
	/// </summary>
	private void OnDestroy()
	{
		if (Dependencies != null) {
			for (int i = Dependencies.Length - 1; i >= 0; i--) {
				if (Dependencies[i] != null) {
					Dependencies[i].OnUnlocked -= Check;
				}
			}
		}
	}
	
	

	private void Check (bool _b) {
		Check ();
	}

	private void Check () {
		bool b = false;

		for (int i = Dependencies.Length - 1; i >= 0; i--) {
			if (Dependencies[i].gameObject.activeSelf) {
				b = true;
				break;
			}
		}

		gameObject.SetActive (b);
	}

}
