using UnityEngine;

public class GUIItem : MonoBehaviour {
    [HideInInspector] //current index of item for UI
    public int index;
}
