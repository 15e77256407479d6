/*
 * Adds a fixed picture, plus a title and description from subclass-supplied locale keys, to the
 * buy-items window. SetItems lets the base fill and check the list first, then applies the sprite
 * and the localized texts.
 */
using UnityEngine;
using System.Collections;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using System.Collections.Generic;
using Mimenia.SDK.Tools;
using Mimenia.SDK.GUI;
using UnityEngine.UI;


public class UINeedBuyItemWithPicture : UINeedBuyItem {

    [SerializeField]
    protected Image image;
    [SerializeField]
    protected Sprite sprite;
    [SerializeField]
    protected Text titleText;
    [SerializeField]
    protected Text descriptionText;


    /// <summary>
    /// Subclasses override these two methods to supply the keys passed to Language.Get.
    /// </summary>
    protected virtual string LocaleKeyTitle()
    {
        return string.Empty;
    }

    protected virtual string LocaleKeyDescription()
    {
        return string.Empty;
    }

    public override void SetItems(IList<Item> items)
    {
        base.SetItems(items);

        SetCurrentTitleAndImage();
    }

    private void SetCurrentTitleAndImage()
    {
        if(sprite != null)
        {
            image.sprite = sprite;
        } else {
            // Without a sprite, the GameObject two levels above the image is hidden rather than
            // showing an empty image.
            image.transform.parent.parent.gameObject.SetActive(false);
        }

        // The title and description fields are optional, and each is filled only when assigned.
        if(titleText != null)
        {
            titleText.text = Language.Get(LocaleKeyTitle());
        }

        if(descriptionText != null)
        {
            descriptionText.text = Language.Get(LocaleKeyDescription());
        }
    }
}
