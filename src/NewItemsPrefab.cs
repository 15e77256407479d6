/*
 * An icon cell showing either a "new" badge or a "+count" label over a sprite. InitItem takes the
 * sprite from the item database, while InitEntity and Init take it from the entity database. Only
 * Init shows a count, for example 3 becomes "+3".
 */
using UnityEngine.UI;
using UnityEngine;

using Mimenia.SDK.Entities;
using Mimenia.SDK;

public class NewItemsPrefab : MonoBehaviour {
    [SerializeField] private Image itemImage;
    [SerializeField] private Image newImage;
    [SerializeField] private Text countText;

    public void InitItem(int id) {
        newImage.enabled = true;
        countText.enabled = false;
        itemImage.sprite = ItemDatabase.instance[id].icon;
    }

    public void InitEntity(int id) {
        newImage.enabled = true;
        countText.enabled = false;
        itemImage.sprite = EntityDatabase.instance[id].icon;
    }

    public void Init(int id, int count) {
        newImage.enabled = false;
        countText.enabled = true;
        itemImage.sprite = EntityDatabase.instance[id].icon;
        countText.text = "+" + count;
    }
}
