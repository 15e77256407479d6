/*
 * After each frame's updates, projects the followed object through the main camera to the screen,
 * then into canvas coordinates, and moves the menu there.
 */
using UnityEngine;

public class TestFloatingUI : MonoBehaviour {

    public RectTransform canvasRectT;
    public RectTransform menu;
    public Transform objectToFollow;

    private void LateUpdate()
    {
        Vector2 pos = RectTransformUtility.WorldToScreenPoint(Camera.main, objectToFollow.position);

        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRectT, pos, HUD.Camera, out pos);

        menu.anchoredPosition = pos;
    }
}
