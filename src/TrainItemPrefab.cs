/*
 * Train wagon tile that animates its door when the item is loaded. The first load after
 * ResetPrefab plays the closing animation, and later loads jump straight to the closed state, so
 * redraws do not replay it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Mimenia.SDK;
using Mimenia.SDK.GUI;

public class TrainItemPrefab : LoadItemPrefab
{
	[SerializeField]
	protected Animator doorAnimation;
	[SerializeField]
	protected Image loadItemImage;

	bool isLoaded;

	public override void Init(OtherQuestTask quest, Action refresh)
	{
		base.Init(quest, refresh);
		loadItemImage.sprite = image.sprite;
		loadItemImage.enabled = false;
	}

	public void ResetPrefab()
	{
		isLoaded = false;
	}

	public override bool LoadedItem
	{
		set
		{
			if (value)
			{
				if ( !isLoaded)
				{
					doorAnimation.CrossFade("Close", 0);
					isLoaded = true;
				}
				else
				{
					doorAnimation.CrossFade("SetClose", 0);
				}
			}
			base.LoadedItem = value;
		}
	}
}
