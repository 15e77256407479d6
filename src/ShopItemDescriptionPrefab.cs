/*
 * Shop description line that pairs an optional icon with text. Each Init overload either sets the
 * icon or hides it for text only, and decides whether the max label shows; only the people-count
 * overload turns that label on.
 */
using UnityEngine;
using UnityEngine.UI;

using Mimenia.SDK;

public class ShopItemDescriptionPrefab : ItemPrefab
{
	[SerializeField]
	protected Text maxText;

	public void Init(Sprite sprite, int count, bool up)
	{
		image.enabled = true;
		image.sprite = sprite;
		countText.text = up ? "+" + count : "-" + count;
		maxText.enabled = false;
	}

	public void Init(Sprite sprite, int count)
	{
		image.enabled = true;
		image.sprite = sprite;
		countText.text = count.ToString();
		maxText.enabled = false;
	}

	public void Init(Sprite sprite, string text)
	{
		image.enabled = true;
		image.sprite = sprite;
		countText.text = text;
		maxText.enabled = false;
	}

	public void Init(string text)
	{
		image.enabled = false;
		countText.text = text;
	}

	/// <summary>
	/// With plus left false, the text gets a leading "+", so 5 shows "+5"; passing true shows the
	/// bare number.
	/// </summary>
	public void Init(int count, bool plus = false)
	{
		image.enabled = true;
		image.sprite = ShopWindow.GetPriceSprite(SpritesEnum.People);
		maxText.enabled = true;
		countText.text = plus ? count.ToString() : "+" + count;
	}

	internal void Init(Icons icon, int showBonus)
	{
		image.enabled = true;
		image.sprite = icon.GetSprite();
		countText.text = "+"+showBonus + "%";
		maxText.enabled = false;
	}
}
