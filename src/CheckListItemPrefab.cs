using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A quest check-list row: the item's icon and "done/needed" in green once complete, red before.
/// Tapping the icon shows the item's hint.
/// </summary>
public class CheckListItemPrefab : ItemPrefab
{
	[SerializeField]
	private Button hintButton;

	private Item item;

	private void Awake()
	{
		hintButton.onClick.AddListener(() => GUIManager.Instance.GetWindow<UIItemHInt>().Init(item));
	}

	public void Init(int _amount, int _max, Sprite _icon, Item _item)
	{
		item = _item;
		image.sprite = _icon;
		countText.text = _amount + "/" + _max;
		countText.color = _amount >= _max ? GoodColor : BadColor;
	}
}
