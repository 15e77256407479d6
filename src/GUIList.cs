using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK;
using UnityEngine;

/// <summary>
///     This class makes storage for list of GUI items, while generating them dynamically
/// </summary>
public class GUIList : MonoBehaviour {
    [SerializeField]
    private Transform prefab; //prefab to use in generating new item

    public List<GUIItem> entries = new List<GUIItem>(); //stored UI items
    public Transform grid;

    public GUIItem this[int index] => entries[index];
    public int count => entries.Count;

    public void RefreshList(int amount) {
        ActivateAvailableObjects(amount);
        if (entries.Count < amount) {
            for (var i = 0 - entries.Count + amount; i > 0; i--) {
                AddItemObject();
            }
        }
    }

    /// <summary>
    ///     Activating available gameobjects which are inactive before generating new
    /// </summary>
    private void ActivateAvailableObjects(int amount) {
        if (entries.Count < amount) {
            amount = entries.Count;
        }

        for (var i = 0; i < amount; i++) {
            entries[i].gameObject.SetActive(true);
        }

        for (var i = amount; i < entries.Count; i++) {
            entries[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    ///     Adding new gameobject
    /// </summary>
    private GUIItem AddItemObject(bool gameObjActive = true) {
        var itemTransform = Object.Instantiate(prefab);
        itemTransform.SetParent(transform);
        itemTransform.localScale = Vector3.one;
        itemTransform.localPosition = Vector3.zero;
        var guiItem = itemTransform.gameObject.GetComponent<GUIItem>();
        guiItem.index = entries.Count;
        guiItem.gameObject.SetActive(gameObjActive);
        entries.Add(guiItem);
        return guiItem;
    }

    public GUIItem GetItem() {
        var guiItem = entries.Find(e => !e.gameObject.activeInHierarchy);
        if (guiItem == null) {
            guiItem = AddItemObject();
        } else {
            guiItem.gameObject.SetActive(true);
        }

        return guiItem;
    }

    public GUIItem getHiddenElement(int pNo, bool gameObjActive = true) {
        var item = entries[pNo];
        item.gameObject.SetActive(gameObjActive);
        return item;
    }

    public GUIItem getElement(int pNo, bool gameObjActive = true) {
        if (entries.Count > pNo) {
            return getHiddenElement(pNo, gameObjActive);
        }

        return AddItemObject(gameObjActive);
    }

    /// <summary>
    ///     Clearing list, disabling only top elements that will be used
    /// </summary>
    public void Clear(int amount = 0) {
        if (amount > 0 & entries.Count <= 0) {
            amount = 0;
        }

        ActivateAvailableObjects(amount);
    }
}
