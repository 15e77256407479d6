/*
 * Opens and closes a menu by toggling its GameObject, reports the change through MarkOpened and
 * MarkClosed, and asks the shared window background to show or hide on this menu's behalf.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuBase : GUIElement<MenuBase>, IDeselectHandler
{
    protected virtual void Awake() { }

    public bool IsOpened { get { return gameObject.activeSelf; } }

    public virtual void Open()
    {
        MarkOpened();
        gameObject.SetActive(true);
        Mimenia.SDK.GUI.WindowBackground.Show(true, this);
    }

    public virtual void Close()
    {
        gameObject.SetActive(false);
        Mimenia.SDK.GUI.WindowBackground.Show(false, this);
        MarkClosed();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        Debug.Log("Click!!!");
    }
}
