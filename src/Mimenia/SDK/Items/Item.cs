/*
 * Pairs an ItemData definition with a ProtectedValue count. When an Item is built from an id or
 * JSON, its definition is looked up from ItemDatabase on first access. Equality (==, Equals)
 * compares only Data and ignores the count. The Item-to-Item + and − operators use that equality
 * to merge counts of the same item type, and all four +/− operators change the left operand in
 * place. Static helpers scale counts by a boost and write id/count pairs to JSON.
 */
namespace Mimenia.SDK.Items
{
	using Candlelight;
	using Prime31;
	using System.Collections.Generic;
	using UnityEngine;

	[System.Serializable]
	public class Item
	{
		[SerializeField]
		[PropertyBackingField(typeof (Item), "Data")]
		[Tooltip("Данные ресурса")]
		private ItemData data;

		[Tooltip("Количество")]
		public ProtectedValue Count;

		/// <summary>
		/// -1 means no id is known. The Data getter uses this id for its lazy lookup.
		/// </summary>
		private int dataId = -1;

		public Item()
		{
			Data = null;
			Count = (ProtectedValue) 1;
		}

		/// <summary>
		/// Only the id is stored here. Data is resolved from ItemDatabase the first time it is
		/// read.
		/// </summary>
		public Item(int id, int pCount)
		{
			dataId = id;
			Count = (ProtectedValue) pCount;
		}

		public Item(Item _item)
		{
			Data = _item.Data;
			Count = _item.Count;
		}

		public Item(ItemData _data, int _count)
		{
			Data = _data;
			Count = (ProtectedValue) _count;
		}

		public Item(JsonObject jData)
		{
			// Reads "n" as the item id and "c" as the count. A missing id gives -1 and a missing
			// count gives 0.
			dataId = jData.Get<int>("n", -1);
			Count = (ProtectedValue) jData.Get("c", 0);
		}

		public ItemData Data
		{
			// Caches the lookup in the backing field. If the lookup returns null, nothing is
			// cached, so the next read looks the id up again.
			get { return data ?? (data = ItemDatabase.instance[dataId]); }
			set
			{
				data = value;
				// Keeps dataId in step with the assigned data, so a cleared Data reads back as id
				// -1.
				dataId = value != null ? data.id : -1;
			}
		}

		public int id
		{
			get { return Data == null ? -1 : Data.id; }
		}

		public string name
		{
			get { return Data == null ? "NULL" : Data.name; }
		}

		public ItemCategory Category
		{
			get { return Data == null ? ItemCategory.None : Data.Category; }
		}

		/// <summary>
		/// Same value for every item: the current player's whole storage size, not a per-item
		/// limit.
		/// </summary>
		public int maxCapacity
		{
			get { return Player.Current.Items.Size; }
		}

		public bool IsWeightless
		{
			// Reading Data first triggers the lazy load, so the backing field is filled by the
			// time it is read.
			get { return Data != null && data.Weightless; }
		}

		public override bool Equals(object obj)
		{
			// A null argument counts as equal only when this item has no Data. Otherwise another
			// Item matches when its Data is the same, whatever its count.
			if (obj == null && Data == null)
			{
				return true;
			}
			
			var i = obj as Item;

			if (i != null)
			{
				return Data == i.Data;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public string SaveName
		{
			get { return id.ToString(); }
		}

		public Item Clone()
		{
			return new Item(this);
		}

		public static int BoostValue(int _value, float _boost)
		{
			// Adds the boosted part to the value and truncates it. Example: value 10 with boost
			// 0.25 gives 10 + (int)2.5 = 12. A boost of zero or less returns the value unchanged.
			if (_boost > 0)
				return _value + (int) (_value*_boost);
			return _value;
		}

		public static Item BoostItem(Item _item, float _boost, bool _clone)
		{
			// Without cloning, the caller's own Item has its count changed.
			if (_clone) _item = _item.Clone();

			if (_boost <= 0)
				return _item;

			_item.Count = (ProtectedValue) BoostValue(_item.Count, _boost);

			return _item;
		}

		public static Item[] BoostItems(Item[] _items, float _boost, bool _clone)
		{
			if (_items == null) return null;

			// When cloning, a new array is filled by the loop. When not cloning, entries are
			// boosted in place.
			var clone = _clone ? new Item[_items.Length] : _items;

			// With cloning and a boost of zero or less, the loop still runs, so the new array gets
			// unboosted copies rather than staying empty.
			if (_items.Length == 0 || _boost <= 0 && !_clone)
				return clone;

			for (int i = 0; i < _items.Length; i++)
			{
				clone[i] = BoostItem(_items[i], _boost, _clone);
			}

			return clone;
		}

		public static List<Item> BoostItems(List<Item> _items, float _boost, bool _clone)
		{
			if (_items == null) return null;

			// The list is copied first so that replacing entries with clones leaves the caller's
			// list untouched.
			var clone = _clone ? new List<Item>(_items) : _items;
			
			if (_items.Count == 0 || _boost <= 0 && !_clone)
				return clone;

			for (int i = 0; i < _items.Count; i++)
			{
				clone[i] = BoostItem(_items[i], _boost, _clone);
			}

			return clone;
		}

		public static bool IsJsonDataKeyValid(string jData)
		{
			return jData == "c";
		}

		public virtual JsonObject Serialize()
		{
			return new JsonObject
			{
				{
					"n", id
				},
				{
					"c", (int) Count
				}
			};
		}

		public static string SerializeToJsonString(Item[] items)
		{
			// Null or empty input gives an empty string.
			if (items == null || items.Length == 0)
				return string.Empty;
			var json = new JsonObject();

			for (int i = 0; i < items.Length; i++)
			{
				// Keys are item ids as text. Only the first entry for an id is written; later
				// entries with the same id are skipped, not summed.
				if (!json.ContainsKey(items[i].SaveName))
				{
					json.Add(items[i].SaveName, items[i].Count);
				}
			}
			return json.Count > 0 ? json.ToString() : string.Empty;
		}

		public static bool operator ==(Item f1, Item f2)
		{
			// The object casts stop this operator from calling itself. Two nulls are equal, and
			// one null is unequal.
			if ((object) f1 == null || (object) f2 == null)
			{
				return (object) f1 == null && (object) f2 == null;
			}

			return f1.Data == f2.Data;
		}

		public static bool operator !=(Item f1, Item f2)
		{
			return !(f1 == f2);
		}

		public static Item operator +(Item _left, Item _right)
		{
			// Merges only items with the same Data, and it changes and returns the left instance.
			// On a mismatch it logs an error and returns the left item unchanged.
			if (_left == _right)
			{
				_left.Count = (ProtectedValue) (_left.Count + _right.Count);
				return _left;
			}
			Debug.LogError("Can't add " + _right.SaveName + " to " + _left.SaveName);
			return _left;
		}

		public static Item operator -(Item _left, Item _right)
		{
			if (_left == _right)
			{
				_left.Count = (ProtectedValue) (_left.Count - _right.Count);
				return _left;
			}
			Debug.LogError("Can't remove " + _right.SaveName + " from " + _left.SaveName);
			return _left;
		}

		public static Item operator +(Item _i1, int _value)
		{
			// Changes this instance's count and returns the same object, so `x += n` alters every
			// reference to it.
			_i1.Count = (ProtectedValue) (_i1.Count + _value);
			return _i1;
		}

		public static Item operator -(Item _i1, int _value)
		{
			_i1.Count = (ProtectedValue) (_i1.Count - _value);
			return _i1;
		}
	}
}
