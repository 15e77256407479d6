/*
 * Fills a prompt with a localized title, text and button caption for a list of items, and wires
 * its buttons to pay for the items or to decline.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;
using System.Collections.Generic;
using Mimenia.SDK.Items;

public class UIDefaultNeedItem : UINeedItem
{
    public Text title;
    public Text text;
    public Text buttonText;

    public void Set(List<Item> items, Payment.EventHandler onPayAccepted, Payment.EventHandler onPayDeclined, string titleTag, string textTag, string buttonTextTag)
    {
        Open();
        title.text = Language.Get(titleTag);
        text.text = Language.Get(textTag);
        buttonText.text = Language.Get(buttonTextTag);
        // OK closes the prompt, then calls Payment.Pay with the items and both callbacks; the
        // close button only calls the decline callback, and only when one is given.
        okButton.onClick.AddListener(() => {
            Close(false);
            Payment.Pay(items, onPayAccepted, onPayDeclined, gameObject, "SpeedUp");
        });
        closeButton.onClick.AddListener(() => {
            if (onPayDeclined != null)
                onPayDeclined();
        });

        SetItems(items);
    }
}
