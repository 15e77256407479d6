/*
 * Window whose Awake only runs the base WindowBase setup.
 */
using UnityEngine;
using Mimenia.SDK.GUI;

public class UITouristInShopInterface : WindowBase
{
    

    protected override void Awake()
    {
        base.Awake();
    }
}
