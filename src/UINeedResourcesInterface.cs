/*
 * Payment prompt that lists the needed items, shows a gem price and reports the outcome through
 * callbacks. Closing without pressing OK calls the decline callback.
 */
using System.Collections.Generic;
using Mimenia.SDK.Items;
using UnityEngine.UI;
using UnityEngine;

public class UINeedResourcesInterface : UINeedItem
{
	[SerializeField]
	private Text priceText;

	[SerializeField]
	private GridLayoutGroup grid;

	private bool _isAccepted;

	private Payment.EventHandler _onPayDeclined;

	protected override void Awake()
	{
		closeButton.onClick.AddListener(() => Close());
		// OnThisClosedMethod runs on every close and relies on _isAccepted to tell an accept from
		// a decline.
		onThisClosed += OnThisClosedMethod;
	}

	private void OnThisClosedMethod()
	{
		if (!_isAccepted && _onPayDeclined != null) {
			_onPayDeclined();
		}
	}

	public void Set(List <Item> items, int gems, Payment.EventHandler onPayAccepted, Payment.EventHandler onPayDeclined)
	{
		_isAccepted	= false;
		_onPayDeclined = onPayDeclined;

		// A null list closes the window at once, and because _isAccepted was just reset, that
		// close counts as a decline.
		if(items == null)
		{
			Close();
			return;
		}
		
		okButton.onClick.AddListener(() => {
			_isAccepted = true;
			if (onPayAccepted != null)
			{
				onPayAccepted();
			}
		});
		SetItems(items);
		SetCellSize(items.Count);

		priceText.text = gems.ToString();
	}

	private void SetCellSize(int count)
	{
		if(count > 4)
		{
			// With more than four items the cells share 440 units of width; for example, 8 items
			// give cells of 55 by 75.
			float width = 440 / (float)count;
			float height = width + 20f;
			grid.cellSize = new Vector2(width, height);
		}
	}
}
