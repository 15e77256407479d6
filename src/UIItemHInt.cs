/*
 * Item hint built on the decoration hint. Init opens the window and shows the item's localized
 * name, its description and a show button. The button closes all windows, then moves the camera to
 * the nearest producer that is not a spawn zone, or opens the shop for the item's first producer
 * type. Clicking the hint itself closes it.
 */
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIItemHInt : UIDecorHint, IPointerClickHandler
{
    [SerializeField] protected Text descriptionText;
    [SerializeField] protected Button ShowButton;
    [SerializeField] protected Image bg;

    internal void Init(Item myItem)
    {
        if (myItem == null)
            return;
       // Opening first runs OnOpen, which positions the hint before the texts are filled.
       Open();
        titleText.enabled = true;
        titleText.text = myItem.name.CapitalLocalize();
        // The description text is looked up under the item name with the suffix "_info".
        descriptionText.text = (myItem.name + "_info").Localize();
        descriptionText.enabled = true;
        bg.enabled = true;
        componentsItems.Clear();

        ShowButton.gameObject.SetActive(true);
        ShowButton.onClick.RemoveAllListeners();
        // Listeners are cleared first so a reused hint acts only on the latest item.
        ShowButton.onClick.AddListener(() => ShowItem(myItem));
        
    }

    public override void OnOpen()
    {
        // Moves the hint last among its siblings so it draws above them.
        transform.SetAsLastSibling();
        SetPosition();
        transform.position = hintTransform.localPosition;

        base.OnOpen();
    }

    void ShowItem(Item item)
    {
        GUIManager.Instance.CloseAllWindows(false);
        Close(false);
        var producers = item.GetProducers(Extensions.ProducerType.Everything);
        // The shop opens only when the item has no producers at all; if every producer is a spawn
        // zone, nothing happens.
        if (producers.Count > 0)
        {
            var producerObjects = new List<GameObject>();
            foreach (var producer in producers)
            {
                if(producer.Type == Extensions.ProducerType.SpawnZone)
                    continue;
                producerObjects.Add(producer.Object);
            }
        
            if (producerObjects.Count > 0)
            {
                var nearest = GameCamera.instance.FindNearest(producerObjects);
                GameCamera.instance.ShowObject(nearest.transform);
            }
        }
        else
        {
            var prodTypes = item.GetProducerTypes();
            if (prodTypes.Count > 0)
            {
                ShopWindow.Show(prodTypes[0]);
            }
        }
    }

    /// <summary>
    /// Turns off the elements that Init turned on.
    /// </summary>
    public override void OnClose()
    {
        descriptionText.enabled = false;
        ShowButton.gameObject.SetActive(false);
        bg.enabled = false;
        base.OnClose();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Close(false);
    }
}
