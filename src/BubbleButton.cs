/*
 * A tappable bubble that runs its onClick delegate or, when none is set, sends an OnTap message to
 * the nearest MapObject above it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;



public class BubbleButton : Bubble, IPointerClickHandler
{


    public Action onClick;



    protected void OnTap()
    {

        if (onClick != null)
        {
            onClick();
        }
        else
        {
            MapObject mapObj = GetComponentInParent<MapObject>();
            if (mapObj != null)
            {
                // With default options, SendMessage logs an error if no component on that object
                // has an OnTap method.
                mapObj.SendMessage("OnTap");
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnTap();
    }

}
