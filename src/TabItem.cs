using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A category tab of the shop or the storage: icon, background, a label (the category name, or the
/// number of new items) and a click that reports the tab's index, after which the tab is named. The
/// selected tab is lit.
/// </summary>
[RequireComponent(typeof(Button))]
public class TabItem : MonoBehaviour
{
	private static readonly Color unselectedColor = new Color(0.7f, 0.7f, 0.7f);

	[SerializeField]
	private Image icon;
	[SerializeField]
	private Image background;
	[SerializeField]
	private Text label;

	private int index;
	private Action<int> onClick;

	private void Awake()
	{
		GetComponent<Button>().onClick.AddListener(() =>
		{
			if (onClick != null)
				onClick(index);
		});
	}

	public void Init(Sprite _icon, int _newCount, Sprite _tabImage, bool _selected, int _index, Action<int> _onClick)
	{
		Init(_icon, string.Empty, _tabImage, _selected, _index, _onClick);
		Reset(_selected, _newCount);
	}

	public void Init(Sprite _icon, string _name, Sprite _tabImage, bool _selected, int _index, Action<int> _onClick)
	{
		icon.sprite = _icon;
		background.sprite = _tabImage;
		label.text = _name;
		index = _index;
		name = "tab" + _index;
		onClick = _onClick;
		Reset(_selected);
	}

	public void Reset(bool _selected, int _newCount)
	{
		Reset(_selected);
		label.text = _newCount > 0 ? _newCount.ToString() : string.Empty;
	}

	public void Reset(bool _selected)
	{
		background.color = _selected ? Color.white : unselectedColor;
	}
}
