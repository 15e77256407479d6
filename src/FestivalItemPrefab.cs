/*
 * Festival quest tile that shows an extra icon image only while the item counts as loaded, and
 * hides it when the tile is set up.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

using Mimenia.SDK;

public class FestivalItemPrefab : LoadItemPrefab
{
	[SerializeField]
	protected Image loadItemImage;

	public override bool LoadedItem
	{
		set
		{
			loadItemImage.enabled = value;
			base.LoadedItem = value;
		}
	}

	public override void Init(OtherQuestTask quest, Action refresh)
	{
		loadItemImage.sprite = image.sprite;
		loadItemImage.enabled = false;
		base.Init(quest, refresh);
	}
}
