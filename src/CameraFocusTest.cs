/*
 * Pressing Z asks the game camera to show the menu of the TestFloatingUI on ui.
 */
using UnityEngine;

public class CameraFocusTest : MonoBehaviour {
	[SerializeField]
	Transform ui;

	void OnTap () {
		GameCamera.instance.Show (ui.GetComponent<TestFloatingUI>().menu);
	}

	void Update () {
		if (Input.GetKeyDown (KeyCode.Z)) OnTap ();
	}
}
