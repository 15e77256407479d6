/*
 * A checkbox whose state is just whether the check image is enabled, flipped by each pointer
 * click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CheckBoxButton : MonoBehaviour, IPointerClickHandler {
    [SerializeField] private Image checkImage;

    public bool Active {
        get { return checkImage.enabled; }
        set { checkImage.enabled = value; }
    }

    public void OnPointerClick(PointerEventData data) {
        Active = !Active;
    }
}
