/*
 * Window that opens when Show is called and keeps the passed gift list in gifts; the animator and
 * list references are set in the inspector.
 */
using UnityEngine;
using Mimenia.SDK.GUI;
using System.Collections.Generic;
using Mimenia.SDK.Items;

public class UIGiftInterface : WindowBase
{
    [SerializeField]
    private Animator giftAnim;
    [SerializeField]
    private GUIList items;

    protected IList<Item> gifts;

    private void Set(IList<Item> gifts)
    {
        Open();

        this.gifts = gifts;

    }

    public static void Show(IList<Item> gifts)
    {
        GUIManager.Instance.GetWindow<UIGiftInterface>().Set(gifts);
    }
}
