/*
 * Turns UI buttons into drop targets for a building dragged on the map. Entering a button records
 * the interface's current dragged object, raises the static imWork flag and starts a coroutine
 * that waits for the left mouse button to be released. The release then acts as a drop: a dragged
 * object with an EntityView passes its entity to PointerUp, which the subclasses override to open
 * a storage or sale window. Each path of OnPointerUp hides the house button panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Mimenia.SDK.Entities;
using Mimenia.SDK;
using System.Collections;

public class HousesButton : MonoBehaviour, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    private EnhancedButton button;
    private Transform draggedObj;
    private Canvas myCanvas;

    /// <summary>
    /// Read by UIMainInterface.OnDragEnd: while it is true, a finished drag leaves the house
    /// buttons up and lets this class handle the drop.
    /// </summary>
    public static bool imWork = false;

    void Awake()
    {
        button = GetComponent<EnhancedButton>();
        myCanvas = UIMainInterface.MainInterface.myCanvas;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {

        draggedObj = UIMainInterface.MainInterface.draggedObject;

        if (button)
            button.OnHover(true, eventData);

        imWork = true;
        StartCoroutine(WaitMouseUP());
        
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Vector2 mousePosition;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(
        myCanvas.transform as RectTransform,
        Input.mousePosition, myCanvas.worldCamera,
        out mousePosition);

        // The local point is mapped back to world space and compared with the button's position,
        // so a pointer still within 10 units counts as not having left, and hover and the waiting
        // coroutine stay alive.
        mousePosition = myCanvas.transform.TransformPoint(mousePosition);
        if (Vector3.Distance(transform.position, mousePosition) < 10)
            return;

        if (button)
            button.OnHover(false, eventData);

        draggedObj = null;
        imWork = false;
        StopAllCoroutines();
    }

    IEnumerator WaitMouseUP()
    {
        // Polls each frame while the left button is held, then runs OnPointerUp with no event
        // data, unless OnPointerExit has stopped the coroutine first.
        while (Input.GetMouseButton(0))
            yield return null;

        OnPointerUp();
    }

    public void OnPointerUp(PointerEventData eventData = null)
    {
        imWork = false;

        if (draggedObj == null)
        {
            UIMainInterface.MainInterface.ShowHouseButton(false);
            return;
        }

        EntityView view = draggedObj.GetComponent<EntityView>();

        if (view == null)
        {
            UIMainInterface.MainInterface.ShowHouseButton(false);
            return;
        }

        EntityBase entity = view.Entity;


        PointerUp(entity);
    }

    public virtual void PointerUp(EntityBase entity)
    {
        UIMainInterface.MainInterface.ShowHouseButton(false);
    }
}

public class InStorageHousesButton : HousesButton
{
    public override void PointerUp(EntityBase entity)
    {
         UIMoveBuildingsInStorage.Show(entity);
         base.PointerUp(entity);
    }
}

public class SaleHousesButton : HousesButton
{
    public override void PointerUp(EntityBase entity)
    {
        UISaleBuilding.Show(entity);
        base.PointerUp(entity);
    }
}
