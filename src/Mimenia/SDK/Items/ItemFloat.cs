/*
 * A value-type counterpart of Item with a fractional count, used to scale amounts. Floor, Ceil or
 * Round turn it back into a whole-count Item. Because it is a struct, its operators work on copies
 * of the operands, so callers see the result only through the returned value. == compares only
 * Data, so merging with + or − works only for the same item type.
 */
namespace Mimenia.SDK.Items
{
	using UnityEngine;
 
	[System.Serializable]
	public struct ItemFloat
	{
		[Tooltip("Данные ресурса")]
		public ItemData Data;

		[Tooltip("Количество")]
		public float Count;

		public ItemFloat(Item _item)
		{
			Data = _item.Data;
			// The Item count is cast to int and then stored as a float.
			Count = (int) _item.Count;
		}

		public ItemFloat(ItemFloat _item)
		{
			Data = _item.Data;
			Count = _item.Count;
		}

		public ItemFloat(ItemData _data, float _count)
		{
			Data = _data;
			Count = _count;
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

		public int maxCapacity
		{
			// The current player's total storage size, the same for every item.
			get { return Player.Current.Items.Size; }
		}

		public bool IsWeightless
		{
			get { return Data != null && Data.Weightless; }
		}

		public override bool Equals(object obj)
		{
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

		public ItemFloat Clone()
		{
			return new ItemFloat(this);
		}

		public Item Floor()
		{
			// Example: a count of 2.7 gives Floor 2, Ceil 3 and Round 3.
			return new Item(Data, Mathf.FloorToInt(Count));
		}

		public Item Ceil()
		{
			return new Item(Data, Mathf.CeilToInt(Count));
		}

		public Item Round()
		{
			return new Item(Data, Mathf.RoundToInt(Count));
		}

		public static bool operator ==(ItemFloat f1, ItemFloat f2)
		{
			return f1.Data == f2.Data;
		}

		public static bool operator !=(ItemFloat f1, ItemFloat f2)
		{
			return !(f1 == f2);
		}

		public static ItemFloat operator +(ItemFloat _left, ItemFloat _right)
		{
			// _left is a copy, so the merged sum exists only in the returned value. On an item
			// type mismatch it logs an error and returns _left as passed in.
			if (_left == _right)
			{
				_left.Count += _right.Count;
				return _left;
			}
			Debug.LogError("Can't add " + _right.SaveName + " to " + _left.SaveName);
			return _left;
		}

		public static ItemFloat operator -(ItemFloat _left, ItemFloat _right)
		{
			if (_left == _right)
			{
				_left.Count -= _right.Count;
				return _left;
			}
			Debug.LogError("Can't remove " + _right.SaveName + " from " + _left.SaveName);
			return _left;
		}

		public static ItemFloat operator +(ItemFloat _i1, float _value)
		{
			_i1.Count += _value;
			return _i1;
		}

		public static ItemFloat operator -(ItemFloat _i1, float _value)
		{
			_i1.Count -= _value;
			return _i1;
		}

		public static ItemFloat operator *(ItemFloat _i1, float _value)
		{
			// Scales the copied count. Example: a count of 4 times 1.5 gives 6.
			_i1.Count *= _value;
			return _i1;
		}

		public static ItemFloat operator /(ItemFloat _i1, float _value)
		{
			// Follows float rules, so dividing by 0 gives an infinity, or NaN when the count is 0.
			_i1.Count /= _value;
			return _i1;
		}
	}
}
