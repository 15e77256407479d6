/*
 * Defines a task template whose Generate builds a random order. It picks request items from
 * RequestList by weight, sizes their counts from the category's formulas in TaskDatabase settings,
 * and adds currency and experience rewards from those items; with a formula-driven chance it then
 * picks extra reward items from RewardList. WeightedList expands its groups into a ParsedList of
 * contiguous weight intervals, FindRandom draws from it by binary search, and ParsedList.Use
 * removes drawn items so later draws skip them. Per-item weights from a custom formula are
 * memoized in a static cache shared by all TaskData instances, and the static constructor
 * subscribes to global item updates so entries whose counts changed are invalidated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Items;

[Serializable]
public class TaskData : DatabaseEntry
{
	/// <summary>
	/// Keyed by formula and group; each array has one slot per item id up to
	/// ItemDatabase.instance.maxID, and -1 marks a weight not yet computed or invalidated.
	/// </summary>
	private static Dictionary<(Expression, WeightedItemBase), float[]> weightCaches = new Dictionary<(Expression, WeightedItemBase), float[]>();

	[SerializeField]
	private QuestType category;


	public WeightedList RequestList = new WeightedList();
	public WeightedList RewardList = new WeightedList();


	static PlayerItemsHandlerGlobal itemsUpdatedHandler;
	/// <summary>
	/// A static constructor runs once for the type, so the handler is added to the global event a
	/// single time for all instances.
	/// </summary>
	static TaskData()
	{
		if (itemsUpdatedHandler == null)
		{
			itemsUpdatedHandler = new PlayerItemsHandlerGlobal(OnItemsUpdated);
		}
		PlayerItems.ItemsUpdatedEventGlobal += itemsUpdatedHandler;
	}


	[Serializable]
	public class TagItem
	{
		public ItemData Item;
		/// <summary>
		/// -1 has every bit set; GetItems passes this mask to GetByTag only when Item is null.
		/// </summary>
		public Int32 TagMask = -1;
	}
	

	/// <summary>
	/// WeightLeft and WeightRight hold the half-open interval [left, right) that FindRandom matches
	/// a random value against; MaxCount limits how many picks a group allows within one ParsedList.
	/// </summary>
	public abstract class WeightedItemBase
	{
		public Single WeightLeft;
		public Single WeightRight;

		public abstract IList<ItemData> GetItems();

		public Single Weight = 1f;
		public Int16 MaxCount = 1;

		public List<Expression.Arg> Arguments = new List<Expression.Arg>();

		public WeightedItemBase()
		{
		}

		/// <summary>
		/// Copies the fields by value except Arguments, which ends up as the same list object as
		/// the source's.
		/// </summary>
		public WeightedItemBase(WeightedItemBase _item)
		{
			this.Weight = _item.Weight;
			this.Arguments = _item.Arguments;
			this.WeightLeft = _item.WeightLeft;
			this.WeightRight = _item.WeightRight;
			this.MaxCount = _item.MaxCount;
		}
	}

	[Serializable]
	public class WeightedItems : WeightedItemBase 
	{
		public List<TagItem> Items = new List<TagItem>();

		/// <summary>
		/// Space one pick from this group takes in an order; Generate compares the running sum
		/// against the evaluated TaskSize or RewardSize.
		/// </summary>
		public Single Size = 1f;

		/// <summary>
		/// An entry with a direct Item contributes that item, otherwise every item matching its
		/// TagMask; one entry can therefore expand to many, and duplicates across entries are kept.
		/// </summary>
		public override IList<ItemData> GetItems()
		{
			var items = new List<ItemData>();
			if (this.Items == null)
			{
				return items;
			}
			foreach (var item in this.Items)
			{
				if (item.Item != null)
				{
					items.Add(item.Item);
				}
				else
				{
					items.AddRange(ItemDatabase.instance.GetByTag(item.TagMask));	
				}
			}
			return items;
		}
	}

	public class WeightedItem : WeightedItemBase
	{
		/// <summary>
		/// The group this item was expanded from; Use compares it by reference to find sibling
		/// items.
		/// </summary>
		public WeightedItems SourceList;
		public ItemData Item;

		public WeightedItem()
		{
		}

		public WeightedItem(WeightedItem _item)
			: base(_item)
		{
			this.Item = _item.Item;
			this.SourceList = _item.SourceList;
		}

		public override IList<ItemData> GetItems()
		{
			return new[] {this.Item};
		}
	}

	[Serializable]
	public class WeightedList
	{
		public List<WeightedItems> SourceList = new List<WeightedItems>();

		/// <summary>
		/// Items sorted by ascending, back-to-back weight intervals starting at 0 and ending at
		/// MaxWeight; Use keeps that layout while removing entries.
		/// </summary>
		public class ParsedList
		{
			public Single MaxWeight;
			public List<WeightedItem> List = new List<WeightedItem>();

			public ParsedList()
			{
			}

			/// <summary>
			/// Deep-copies each WeightedItem so Use can decrement MaxCount and shift intervals
			/// without altering the cached default list.
			/// </summary>
			public ParsedList(ParsedList _list)
			{
				this.List = new List<WeightedItem>();
				this.MaxWeight = _list.MaxWeight;
				this.List = new List<WeightedItem>(_list.List.Count);
				foreach (var weightedItem in _list.List)
				{
					this.List.Add(new WeightedItem(weightedItem));
				}
			}

			/// <summary>
			/// Removes the picked item and decrements MaxCount on every other item from the same
			/// group, removing those that reach zero. A group with MaxCount 2 therefore loses all
			/// its items after its second pick. Iterating backwards keeps indices valid across
			/// RemoveAt.
			/// </summary>
			public void Use(WeightedItem _item)
			{
				for (var i = this.List.Count - 1; i >= 0; --i)
				{
					var item = this.List[i];
					if (item != _item)
					{
						if (item.SourceList != _item.SourceList)
						{
							continue;
						}
						if (--item.MaxCount > 0)
						{
							continue;
						}
					}
					var weight = item.Weight;
					this.MaxWeight -= weight;
					// Closes the gap by shifting each later interval down by the removed weight:
					// removing [2,3) from [0,2),[2,3),[3,6) leaves [0,2),[2,5) with MaxWeight 5.
					for (var j = this.List.Count - 1; j > i; --j)
					{
						this.List[j].WeightRight -= weight;
						this.List[j].WeightLeft -= weight;
					}
					this.List.RemoveAt(i);
				}
			}
		}
		/// <summary>
		/// Built once from the group Weight values and reused; ParseList copies it before handing
		/// it out.
		/// </summary>
		ParsedList defaultList;

		/// <summary>
		/// Without a defined formula this returns the stored default list. With one, it rebuilds
		/// the list on every call and does not store it; the per-item weights still come from the
		/// static cache. Each source group also gets the span its items cover written into its own
		/// WeightLeft and WeightRight.
		/// </summary>
		ParsedList ParseListCached(Expression _weightFormula = null)
		{
			var custom = _weightFormula != null && _weightFormula.IsDefined();
			if (!custom && this.defaultList != null)
			{
				return this.defaultList;
			}

			var maxValue = 0f;
			var parsedItems = new List<WeightedItem>();
			foreach (var weightedItem in this.SourceList)
			{
				weightedItem.WeightLeft = maxValue;
				foreach (var item in weightedItem.GetItems())
				{
					// Each item gets the full group weight, not a share: groups of weight 2 with
					// two items and weight 3 with one item give [0,2),[2,4),[4,7) and MaxWeight 7.
					var weight = custom ? TaskData.CalculateWeight(_weightFormula, item, weightedItem) : weightedItem.Weight;
					var parsedItem = new WeightedItem
					{
						Item = item,
						Weight = weight,
						WeightLeft = maxValue,
						WeightRight = maxValue + weight,
						SourceList = weightedItem,
						MaxCount = weightedItem.MaxCount
					};
					maxValue += weight;
					parsedItems.Add(parsedItem);
				}
				weightedItem.WeightRight = maxValue;
			}

			var parsedList = new ParsedList()
			{
				List = parsedItems,
				MaxWeight = maxValue
			};

			if (!custom)
			{
				this.defaultList = parsedList;
			}

			return parsedList;
		}

		/// <summary>
		/// Callers that go on to call Use get a private copy of the default list; a custom-formula
		/// list is already new on each call.
		/// </summary>
		public ParsedList ParseList(Expression _weightFormula = null)
		{
			var list = this.ParseListCached(_weightFormula);
			if (list == this.defaultList)
			{
				return new ParsedList(list);
			}
			return list;
		}

		/// <summary>
		/// Reads MaxWeight without copying, since nothing is removed here.
		/// </summary>
		public Single GetTotalWeight(Expression _weightFormula = null)
		{
			return this.ParseListCached(_weightFormula).MaxWeight;
		}

		/// <summary>
		/// Draws from the shared list without calling Use, so repeated calls can return the same
		/// item; returns null when the list is empty.
		/// </summary>
		public ItemData FindRandom(Expression _weightFormula = null)
		{
			return this.FindRandom(this.ParseListCached(_weightFormula))?.Item;
		}

		/// <summary>
		/// Draws a value in [0, MaxWeight] and binary-searches the ascending intervals; 2.5 against
		/// [0,2),[2,3),[3,6) hits the middle entry on the first probe. Returns null if no interval
		/// contains the value.
		/// </summary>
		public WeightedItem FindRandom(ParsedList _cache)
		{
			if (_cache.List.Count == 0)
			{
				return null;
			}
			var value = UnityEngine.Random.Range(0f, _cache.MaxWeight);
			var left = 0;
			var right = _cache.List.Count - 1;
			while (true)
			{
				if (left > right)
				{
					return null;
				}
				var pivot = (left + right) / 2;
				var item = _cache.List[pivot];
				if (value >= item.WeightLeft && value < item.WeightRight)
				{
					return item;
				}
				if (value >= item.WeightRight)
				{
					left = pivot + 1;
				}
				else
				{
					right = pivot - 1;
				}
			}
		}
	}
	

	/// <summary>
	/// Result of Generate: the requested items, then the rewards, with currency and experience
	/// first when present.
	/// </summary>
	public class Task
	{
		public List<Item> Request = new List<Item>();
		public List<Item> Reward = new List<Item>();
	}

	/// <summary>
	/// Pairs a picked WeightedItem with the Item whose count Generate fills in and may later
	/// rewrite.
	/// </summary>
	private class TempItem
	{
		public Item Item;
		public WeightedItem Source;

		public TempItem(WeightedItem _source)
		{
			this.Source = _source;
		}
	}


	/// <summary>
	/// Item arguments for formulas: l is the item level, L the player level, P the basic price, E
	/// the experience on use, and C the Item's own count.
	/// </summary>
	private static Expression.Arg[] GetItemInfo(Item _item)
	{
		return new[]
		{
			new Expression.Arg("l", _item.Data.Level),
			new Expression.Arg("L", Mimenia.SDK.Player.Current.level),
			new Expression.Arg("P", _item.Data.BasicPrice),
			new Expression.Arg("E", _item.Data.ExpOnUse),
			new Expression.Arg("C", (float)(Int32)_item.Count)
		};
	}

	/// <summary>
	/// Uses the same names as the Item overload, except that C is the current player's owned count
	/// of that item id.
	/// </summary>
	private static Expression.Arg[] GetItemInfo(ItemData _item)
	{
		return new[]
		{
			new Expression.Arg("l", _item.Level),
			new Expression.Arg("L", Mimenia.SDK.Player.Current.level),
			new Expression.Arg("P", _item.BasicPrice),
			new Expression.Arg("E", _item.ExpOnUse),
			new Expression.Arg("C", Mimenia.SDK.Player.Current.Items.ItemCount(_item.id))
		};
	}

	/// <summary>
	/// Arguments are passed in the order saved, group, item, additional, and the float result is
	/// rounded with Mathf.RoundToInt.
	/// </summary>
	public static Int32 CalculateForItem(Expression _formula, Item _item, WeightedItemBase _group, IList<Expression.Arg> _additionalArguments = null)
	{
		return Mathf.RoundToInt((Single) _formula.Evaluate(_formula.SavedArguments, _group.Arguments, GetItemInfo(_item), _additionalArguments));
	}

	public static Int32 CalculateForItem(Expression _formula, ItemData _item, WeightedItemBase _group, IList<Expression.Arg> _additionalArguments = null)
	{
		return Mathf.RoundToInt((Single) _formula.Evaluate(_formula.SavedArguments, _group.Arguments, GetItemInfo(_item), _additionalArguments));
	}

	public static Int32 Calculate(Expression _formula, WeightedItemBase _group, IList<Expression.Arg> _additionalArguments = null)
	{
		return Mathf.RoundToInt((Single) _formula.Evaluate(_formula.SavedArguments, _group.Arguments, _additionalArguments));
	}

	/// <summary>
	/// Unrounded; Generate rounds the result wherever it needs an integer.
	/// </summary>
	public static Single Calculate(Expression _formula, IList<Expression.Arg> _additionalArguments = null)
	{
		return (Single) _formula.Evaluate(_formula.SavedArguments, _additionalArguments);
	}

	/// <summary>
	/// Returns the memoized weight for this item under this formula and group, computing and
	/// storing it when the slot is negative. It is evaluated with W as the group weight, l as the
	/// item level and C as the player's owned count, which is why OnItemsUpdated clears slots. A
	/// negative result is stored but recomputed on every call.
	/// </summary>
	public static Single CalculateWeight(Expression _weightFormula, ItemData _item, WeightedItemBase _group)
	{
		float[] cache;
		if (weightCaches.TryGetValue((_weightFormula, _group), out cache))
		{
			var value = cache[_item.id];
			if (value >= 0)
			{
				return value;
			}
		}
		else
		{
			// Sized from maxID at first use, so item ids must lie within 0 to maxID.
			cache = new float[ItemDatabase.instance.maxID + 1];
			for (int i = cache.Length - 1; i >= 0; --i)
				cache[i] = -1;
			weightCaches.Add((_weightFormula, _group), cache);
		}


		var result = (Single)_weightFormula.Evaluate(_weightFormula.SavedArguments, _group.Arguments, new[]
		{
			new Expression.Arg("W", _group.Weight),
			new Expression.Arg("l", _item.Level),
			new Expression.Arg("C", Mimenia.SDK.Player.Current.Items.ItemCount(_item.id))
		});

		cache[_item.id] = result;
		return result;
	}

	/// <summary>
	/// Requires Owner to be a TaskDatabase with a settings entry for Category; otherwise settings
	/// is null and the first formula call throws.
	/// </summary>
	public Task Generate()
	{
		var task = new Task();
		var settings = ((TaskDatabase)this.Owner).Settings.Find(t => t.Category == this.Category);

		// One random value per task, shared as R by every formula so that price, size and counts
		// vary together.
		var rand = new Expression.Arg("R", UnityEngine.Random.value);
		var levelArg = new[]
		{
			rand,
			new Expression.Arg("L", Mimenia.SDK.Player.Current.level)
		};
		var priceFull = Calculate(settings.TaskPrice, levelArg);
		var sizeFull = Calculate(settings.TaskSize, levelArg);
		var positionsCountMax = Mathf.RoundToInt(Calculate(settings.TaskPositionsMax, levelArg));
		var baseArgs = new Expression.Arg("PF", priceFull);
		var sizeCur = 0f;
		var requestList = new List<TempItem>();
		var cache = this.RequestList.ParseList(settings.TaskWeightFormula);
		// Each draw is consumed by Use even when it does not fit, so the loop ends once
		// positionsCountMax items fit or the list runs out. With sizeFull 4 and groups of Size
		// 1.5, two picks fit and a third (4.5) is skipped.
		while (requestList.Count < positionsCountMax)
		{
			var item = this.RequestList.FindRandom(cache);
			if (item == null)
			{
				break;
			}
			cache.Use(item);
			var newSize = sizeCur + item.SourceList.Size;
			if (newSize > sizeFull)
			{
				continue;
			}
			requestList.Add(new TempItem(item));
			sizeCur = newSize;
		}
		for (int i = 0; i < requestList.Count; ++i)
		{
			var reqItem = requestList[i];
			var source = reqItem.Source;
			// Mirrors the default TaskItemCount formula PF*S/(SF*P), with a minimum of 1: PF 120,
			// S 1, SF 4 and P 10 give 3. SF is the final chosen size sum, so this can only run
			// after selection.
			var nominalCount = Mathf.Max(Mathf.RoundToInt(priceFull * source.SourceList.Size / (sizeCur * source.Item.BasicPrice)), 1);
			var count = Math.Max(1, CalculateForItem(settings.TaskItemCount,
				source.Item,
				source.SourceList,
				new Expression.Arg[] {
					rand,baseArgs,
					new Expression.Arg("S", source.SourceList.Size),
					new Expression.Arg("SF", sizeCur)
				}
				));
			reqItem.Item = new Item(source.Item, count);
			// When the configured formula departs from the nominal count, the item's share of the
			// order scales by count/nominal; nominal 3 and count 6 with S 1 raise sizeCur by 1.
			// Earlier items are then recomputed against the new SF, while later items see it
			// directly.
			if (count != nominalCount)
			{
				sizeCur += source.SourceList.Size * (((float)count - nominalCount) / nominalCount);
				for (int j = i - 1; j >= 0; --j)
				{
					var earlierItem = requestList[j];
					earlierItem.Item.Count = Math.Max(1, CalculateForItem(settings.TaskItemCount,
						   earlierItem.Source.Item,
						   earlierItem.Source.SourceList,
						   new Expression.Arg[] {
							rand,baseArgs,
							new Expression.Arg("S", earlierItem.Source.SourceList.Size),
							new Expression.Arg("SF", sizeCur)
						   }
						   ));
				}
			}
		}

		// Price and experience use the Item overload, so C is the requested count; the default P*C
		// for 3 items of price 10 gives 30.
		var price = 0f;
		var exp = 0f;
		foreach (var requestItem in requestList)
		{
			task.Request.Add(requestItem.Item);
			price += CalculateForItem(settings.PriceFormula, requestItem.Item, requestItem.Source.SourceList, levelArg);
			exp +=
				CalculateForItem(settings.ExpFormula, requestItem.Item, requestItem.Source.SourceList, levelArg);
		}
		// Skips a reward that would round to 0.
		if (price > 0.5f)
		{
			task.Reward.Add(new Item(ItemDatabase.instance.basicCurrencyId, Mathf.RoundToInt(price)));
		}
		if (exp > 0.5f)
		{
			task.Reward.Add(new Item(ItemDatabase.instance.expId, Mathf.RoundToInt(exp)));
		}

		// The default 0.25 + R*0.25 gives 0.25 to 0.5; P is the summed price and PF the evaluated
		// TaskPrice. A fresh random value is compared against it, not R.
		var rewardChance = Calculate(settings.ItemDropProbability, 
			new Expression.Arg[]{rand, new Expression.Arg("L", Mimenia.SDK.Player.Current.level),
			new Expression.Arg("P", price),
			baseArgs});

		if (UnityEngine.Random.value > rewardChance)
		{
			return task;
		}

		// The request list is reused for reward picks; task.Request already holds its items.
		requestList.Clear();

		sizeCur = 0f;
		sizeFull = Calculate(settings.RewardSize, levelArg);
		positionsCountMax = Mathf.RoundToInt(Calculate(settings.RewardPositionsMax, levelArg));
		cache = this.RewardList.ParseList(settings.RewardWeightFormula);
		while (requestList.Count < positionsCountMax)
		{
			var item = this.RewardList.FindRandom(cache);
			if (item == null)
			{
				break;
			}
			cache.Use(item);
			var newSize = sizeCur + item.SourceList.Size;
			if (newSize > sizeFull)
			{
				continue;
			}
			requestList.Add(new TempItem(item));
			sizeCur = newSize;
		}
		// Reward counts use sizeCur after all reward picks and are not rescaled the way request
		// counts are.
		foreach (var rewardItem in requestList)
		{
			var count = Math.Max(1, CalculateForItem(settings.RewardItemCount,
				rewardItem.Source.Item,
				rewardItem.Source.SourceList,
				new Expression.Arg[] {
					rand, baseArgs,
					new Expression.Arg("S", rewardItem.Source.SourceList.Size),
					new Expression.Arg("SF", sizeCur)
				}
				));
			task.Reward.Add(new Item(rewardItem.Source.Item, count));
		}
		return task;
	}

	/// <summary>
	/// Clears the cached weight of the changed item id in every formula and group cache, guarded by
	/// IsInRange, so the next CalculateWeight re-evaluates with the new count. The player and count
	/// arguments are not used.
	/// </summary>
	private static void OnItemsUpdated(Mimenia.SDK.Player _player, Int32 _id, Int32 _count)
	{
		foreach (var pair in weightCaches)
		{
			if (pair.Value.IsInRange(_id))
			{
				pair.Value[_id] = -1;
			}
		}
	}

	public QuestType Category
	{
		get { return this.category; }
		set
		{
			// Assigning the same category does nothing; otherwise SettingsFree runs under the old
			// category and SetChanged under the new one.
			if (this.category == value)
			{
				return;
			}
			SettingsFree();
			this.category = value;
			SetChanged();
		}
	}

	public override List<ScriptableObject> ComponentList()
	{
		return null;
	}

	/// <summary>
	/// Carries the category onto the copy through the Category setter; assumes base.Duplicate
	/// returns a TaskData.
	/// </summary>
	public override DatabaseEntry Duplicate(Int32 _id)
	{
		var copy = base.Duplicate(_id);
		((TaskData)copy).Category = this.Category;
		return copy;
	}

	public override string GetCategoryKey()
	{
		return this.Category.ToString();
	}

	/// <summary>
	/// Any byte is cast to QuestType, including values with no named member, for which
	/// GetCategoryKey returns the number.
	/// </summary>
	public override void SetCategory(Byte _categoryID)
	{
		this.Category = (QuestType) _categoryID;
	}
}
