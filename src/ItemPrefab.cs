/*
 * Base item tile with an icon and a count text, plus shared colours for enough (green) and short
 * (red) counts. The Init overloads fill the icon from the item database and, where given, the
 * count, and subclasses build on them.
 */
using UnityEngine;

using Mimenia.SDK;
using Mimenia.SDK.GUI;

public class ItemPrefab : GUIItem
{
	public static readonly Color GoodColor = new Color(0.5882353f, 0.8588235f, 0);
	public static readonly Color BadColor = new Color(0.9568627f, 0, 0);
	public static readonly Color DarkOutlineColor = new Color(0.2862745f, 0.1215686f, 0.03921569f);
	public static readonly Color LightOutlineColor = new Color(0.4352941f, 0.2823529f, 0.1882353f);

	[SerializeField] protected UnityEngine.UI.Text countText;
	[SerializeField] protected UnityEngine.UI.Image image;

	/// <summary>
	/// Compares the player's stock with the item's Count, truncated to an int. Owning 2 of 3 gives
	/// a red "2/3", and owning 4 of 3 gives a green "4/3".
	/// </summary>
	public virtual void Init(Mimenia.SDK.Items.Item component)
	{
		image.sprite = ItemDatabase.instance[component.id].icon;
		int need = (int) component.Count;
		int count = Player.Current.Items.ItemCount(component.id);
		if (count >= need)
		{
			countText.color = GoodColor;
		}
		else
		{
			countText.color = BadColor;
		}

		countText.text = count + "/" + need;
	}

	public virtual void Init(int id, string count)
	{
		image.sprite = ItemDatabase.instance[id].icon;
		countText.text = count;
	}

	public virtual void Init(int id)
	{
		image.sprite = ItemDatabase.instance[id].icon;
	}

	public void SetImage(Sprite _sprite)
	{
		image.sprite = _sprite;
	}
}
