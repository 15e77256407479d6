/*
 * Delivery tile that adds two things to the base count display: it shows a mark once the player
 * owns enough of the item, and tapping its image opens the hint window for the stored item.
 */
using UnityEngine;
using UnityEngine.UI;

using Mimenia.SDK;
using Mimenia.SDK.GUI;

public class DeliveryItemPrefab : ItemPrefab
{
	public GameObject Mark;
	[SerializeField] protected Button ImageButton;

	Mimenia.SDK.Items.Item Item;

	void Awake()
	{
		if ( ImageButton == null)
		{
			Debug.LogWarning("нет кнопки " + gameObject.name);
			return;
		}

		ImageButton.onClick.AddListener(() =>
		{
			GUIManager.Instance.GetWindow<UIItemHInt>().Init(Item);
		});
	}

	public override void Init(Mimenia.SDK.Items.Item component)
	{
		Item = component;
		int need = (int) component.Count;
		int count = Player.Current.Items.ItemCount(component.id);
		Mark.SetActive(count >= need);
		base.Init(component);
	}
}
