/*
 * A dropped item shown as a sprite in the world. Tapping it moves its Item into the current
 * player's inventory and plays the base collect animation. Every live instance is kept in Items,
 * so the set can be saved under "iobj" and rebuilt on load. Create builds one from code, and
 * Destroy removes one from both the scene and the list.
 */
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Prime31;
using UnityEngine;

[RequireComponent(typeof(Billboard))]
public class ItemObject : ClickerObjectBase
{
	public static readonly List<ItemObject> Items = new List<ItemObject>();

	private Item _item = null;
	
	public Item Item
	{
		get { return _item; }
		set
		{
			_item = value;
			ApplyItem();
		}
	}

	public SpriteRenderer Sprite;
	public bool IsSaved = true;

	private void ApplyItem()
	{
		if (Sprite == null)
			return;
		
		Sprite.sprite = _item != null ? _item.Data.icon : null;
	}

	private void OnTap()
	{
		if (_item == null)
			return;
		
		// When AddItem refuses, nothing changes and the object stays tappable.
		if (!Player.Current.Items.AddItem(Item))
			return;

		Items.Remove(this);
		_item = null;
		
		OnCollected();
	}

	protected override void Reset()
	{
		base.Reset();
		
		cldr.size = new Vector3(1, 1, 0);
		Sprite = GetComponentInChildren<SpriteRenderer>();
		if (Sprite == null)
		{
			Sprite = gameObject.AddComponent<SpriteRenderer>();
			Sprite.material = Materials.Get(MaterialType.Sprite);
		}
	}

	public static ItemObject Create(Item _item, Vector3 _position)
	{
		var go = new GameObject(_item.name);
		var itm = go.AddComponent<ItemObject>();
		
		// AddComponent has already run Awake, which added the object to Items. Reset then sets up
		// the collider and sprite before Item is assigned, so ApplyItem finds a Sprite.
		itm.Reset();
		itm.Item = _item;
		
		itm.transform.position = _position;
		
		return itm;
	}

	public static void Destroy(ItemObject _object)
	{
		UnityEngine.Object.Destroy(_object.gameObject);
		
		Items.Remove(_object);
	}

	protected override void Awake()
	{
		base.Awake();
		Items.Add(this);
	}

	private void OnEnable()
	{
		OnInit();
	}
	
	//Сохранение
	[RuntimeInitializeOnLoadMethod]
	private static void InitSave()
	{
		PlayerData.SerializationSubscribe<JsonArray>("iobj", OnSerialize, OnDeserialize);
	}

	private static JsonArray OnSerialize(Player _player)
	{
		if (Items.Count == 0)
			return null;
		
		var json = new JsonArray(Items.Count);
		foreach (var itm in Items)
		{
			// Objects with no Item, or marked as not saved, are skipped, so the array may be
			// empty. Only an empty Items list returns null.
			if (itm.Item == null || !itm.IsSaved)
				continue;

			var jobj = new JsonObject();
			jobj["i"] = itm.Item.Serialize();
			jobj["p"] = itm.transform.position.SerializeXZ();
			json.Add(jobj);
		}
		
		return json;
	}

	private static void OnDeserialize(Player _player, JsonArray _data)
	{
		// Runs backwards because Destroy removes each object from Items.
		for (var i = Items.Count - 1; i >= 0; i--)
			Destroy(Items[i]);

		if (_data == null)
			return;
			
		foreach (JsonObject jobj in _data)
		{
			var i = new Item(jobj.Get<JsonObject>("i"));
			Create(i, jobj.Get<JsonObject>("p").DeserializeAsVector3());
		}
	}
}
