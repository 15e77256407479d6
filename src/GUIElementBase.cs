/*
 * Gives UI elements open and close events whose custom accessors store subscribers in protected
 * delegate fields, so subclasses can invoke those fields directly when they open or close.
 */
using System;
using UnityEngine;

public abstract class GUIElementBase : MonoBehaviour
{

    /// <summary>
    /// Is fired when elements opened
    /// </summary>
    public event Action OnThisOpened
    {
        add { onThisOpened += value; }
        remove { onThisOpened -= value; }
    }

    /// <summary>
    /// Is fired when element closed
    /// </summary>
    public event Action OnThisClosed
    {
        add { onThisClosed += value; }
        remove { onThisClosed -= value; }
    }

    protected Action onThisOpened;
    protected Action onThisClosed;
}
