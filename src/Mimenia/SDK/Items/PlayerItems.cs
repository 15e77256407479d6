/*
 * Keeps the player's inventory as a list of Items, together with a storage level that sets
 * capacity and a per-id flag for items already received. Adding an item checks the total of
 * weighted items plus stored entities against that capacity. Removing an item checks the held
 * counts first. Every change raises the instance events, which Awake forwards to static global
 * events along with the player. Deserialize must run before AddItem because it allocates the shown
 * flags. Serialize writes the items, the shown ids and the storage level.
 */
namespace Mimenia.SDK.Items
{
	using IAP;
	using JetBrains.Annotations;
	using Plugins;
	using Prime31;

	using System.Collections.Generic;

	using UnityEngine;

	public class PlayerItems : PlayerStored
	{
		public const string NameShort = "it";

		public const string NameFull = "Items";
		/// <summary>
		/// Indexed by item id and sized maxID + 1 in Deserialize. A true flag means the id has been
		/// received before. AddItem reports the first receipt as the _isFirstItem event argument.
		/// </summary>
		private bool[] shownItems;

		[SerializeField]
		[Tooltip("Уровень склада")]
		private int storageLevel;

		[ContextMenuItem("Sort by Names", "SortByName")]
		[SerializeField]
		[Tooltip("Список ресурсов")]
		private List<Item> itemsDefault = new List<Item>();

		/// <summary>
		/// Runtime inventory. Lookups return the first entry whose id matches.
		/// </summary>
		private readonly List<Item> items = new List<Item>();


		[Header("Storage upgrade stats")]
		[Tooltip("Начальная вместимость склада")]
		[SerializeField]
		private int defaultSize = 60;

		[SerializeField]
		[Tooltip("Дополнительное место при улучшении")]
		private int bonusSize = 20;

		[SerializeField]
		[Tooltip("Ресурсы необходимые для улучшения склада")]
		private List<Item> upgradeItems = new List<Item>();

		public PlayerItems()
		{
		}

		public event PlayerItemsHandler ItemsUpdatedEvent;

		public event PlayerItemsHandlerVisual ItemUpdatedEventEnd;

		public static event PlayerItemsHandlerGlobal ItemsUpdatedEventGlobal;
		
		public static event PlayerItemsHandlerVisualGlobal ItemUpdatedEventEndGlobal;

		public int Size
		{
			// Example with the defaults: 60 + 20 × level, so level 2 gives 100 slots. NextSize is
			// the same formula one level up.
			get { return defaultSize + bonusSize*storageLevel; }
		}

		public int NextSize
		{
			get { return defaultSize + bonusSize*(storageLevel + 1); }
		}

		public List<Item> UpgradePrice()
		{
			var output = new List<Item>();
			foreach (Item item in upgradeItems)
			{
				// Each cost is 1 + count × level. Example: a listed count of 5 costs 1 at level 0
				// and 16 at level 3.
				output.Add(new Item(item.id, 1 + item.Count*storageLevel));
			}
			return output;
		}

		public bool TryUpgrade()
		{
			// The level rises only when the whole price has been taken.
			if (RemoveItems(UpgradePrice(), null, "Upgrade_storage"))
			{
				storageLevel++;
				return true;
			}
			return false;
		}

		public int StorageItemsCount()
		{
			// The figure that capacity checks compare against: weighted item counts plus the
			// player's entity storage count.
			return totalCount() + Player.Current.Entities.storageCount();
		}

		public override bool CanSave()
		{
			return true;
		}

		public Item Coins
		{
			// The currency getters go through GetItemForced, so they never return null. They may
			// append a zero-count entry to items.
			get { return GetItemForced(ItemDatabase.instance.basicCurrencyId); }
		}

		public Item Goods
		{
			get { return GetItemForced(ItemDatabase.instance.secondaryCurrency.id); }
		}

		public Item Experience
		{
			get { return GetItemForced(ItemDatabase.instance.expId); }
		}

		public Item Gems
		{
			get { return GetItemForced(ItemDatabase.instance.bankCurrencyId); }
		}

		public override string GetNameShort()
		{
			return NameShort;
		}

		public override string GetNameFull()
		{
			return NameFull;
		}

		private void Awake()
		{
			// The forwarding handlers add the owning Player, so global listeners can tell whose
			// inventory changed.
			ItemsUpdatedEvent += (_id, _count) =>
			{
				if (ItemsUpdatedEventGlobal != null) ItemsUpdatedEventGlobal(Player, _id, _count);
			};
			ItemUpdatedEventEnd += (_id, _count, _o, _type, _time) =>
			{
				if (ItemUpdatedEventEndGlobal != null) ItemUpdatedEventEndGlobal(Player, _id, _count, _o, _type, _time);
			};
		}

		public static void MultResources(List<Item> _resources, float _multiplier)
		{
			// Boosts counts in place. Example: a count of 10 with multiplier 0.5 becomes 10 + 5 =
			// 15. A multiplier of zero or less changes nothing.
			Item.BoostItems(_resources, _multiplier, false);
		}

		[NotNull]
		public static List<Item> AddItemsToListWithoutDuplicates(IList<Item> addItems, List<Item> destinationList = null)
		{
			// An empty or null input returns the destination, or a new empty list when there is
			// none.
			if (addItems == null || addItems.Count == 0)
				return destinationList ?? new List<Item>();

			if (destinationList == null)
			{
				return AddItemsToListWithoutDuplicates(addItems, new List<Item>());
			}
			else
				for (var i = 0; i < addItems.Count; i++)
				{
					var found = false;
					for (var j = 0; j < destinationList.Count; j++)
					{
						// A match by Data gets its count raised in place through the + operator.
						// Example: [wood 3] plus [wood 2, stone 1] gives [wood 5, stone 1].
						if (destinationList[j] == addItems[i])
						{
							destinationList[j] += addItems[i];
							found = true;
							break;
						}
					}
					if (!found)
						destinationList.Add(addItems[i].Clone());
				}
			return destinationList;
		}

		[NotNull]
		public static List<Item> AddItemsToListWithoutDuplicates(Item _item, [CanBeNull] List<Item> _destinationList = null)
		{
			if (_item == null) return _destinationList ?? new List<Item>();

			if (_destinationList == null)
			{
				// A copy is stored, so merges into the list leave _item unchanged.
				_destinationList = new List<Item> {new Item(_item)};
			}
			else
			{
				for (int i = 0; i < _destinationList.Count; i++)
				{
					if (_destinationList[i] == _item)
					{
						_destinationList[i] += _item;
						return _destinationList;
					}
				}
				_destinationList.Add(new Item(_item));
			}
			return _destinationList;
		}
		
		/// <summary>
		/// Raises the count-change event, then the visual event. pCount is normally the change in
		/// count, negative for removals. SetItemCount passes the new total instead.
		/// </summary>
		private void OnItemsUpdate(int pId, int pCount, GameObject pObject, DisplayType _type = DisplayType.Normal,
		                           bool _isFirstItem = false)
		{
			if (ItemsUpdatedEvent != null)
				ItemsUpdatedEvent(pId, pCount);
			if (ItemUpdatedEventEnd != null)
				ItemUpdatedEventEnd(pId, pCount, pObject, _type, _isFirstItem);
		}

		public static void purchase(string sku)
		{
			// Adds the bundle amount, records the buy, saves the player and then tracks the
			// purchase, in that order.
			virtualGood good = BankAssets.getBundle(sku);

			if (good == null)
			{
				Debug.LogError("not found good for " + sku);
				return;
			}

			Player.Current.Items.AddItem(new Item(good.id, good.amount));
			BankAssets.addBuy(sku);
			Player.Current.Save();
			Statistics.TrackPurchase(good);
		}

		public Item GetItem(string pName, IList<Item> @where = null)
		{
			// A null list means the player's own inventory. The search is linear, returns the
			// first name match, and logs and returns null on a miss.
			if (@where == null) @where = items;

			foreach (Item item in @where)
			{
				if (item.name == pName)
				{
					return item;
				}
			}
			Debug.Log("No item " + pName);
			return null;
		}

		protected Item GetItem(int pId, IList<Item> @where = null)
		{
			if (@where == null) @where = items;

			foreach (Item item in @where)
			{
				if (item.id == pId)
				{
					return item;
				}
			}
			return null;
		}

		[NotNull]
		protected Item GetItemForced(int pId)
		{
			// Never returns null. A missing id gets a new zero-count entry appended to items, so
			// later lookups find it.
			Item item = items.Find(t => t.id == pId);
			if (item == null)
			{
				item = new Item(pId, 0);
				items.Add(item);
			}
			return item;
		}

		[NotNull]
		public List<Item> GetItemTypesByCategory(ItemCategory category)
		{
			List<Item> _elements = new List<Item>();

			for (int i = 0; i < items.Count; i++)
			{
				if (items[i].Category == category && items[i].Count > 0)
				{
					_elements.Add(new Item(items[i]));
				}
			}
			return _elements;
		}

		/// <summary>
		/// Показывет чему равен ресурс X в рубинах
		/// </summary>
		public static int ResourceRubyEquivalent(int pId, int pCount)
		{
			return pCount;
		}

		public bool AddItem(int pId, int pCount = 1, GameObject obj = null, ProcessMethod pMethod = ProcessMethod.Reject,
		                    DisplayType _type = DisplayType.Normal)
		{
			// The forced lookup creates the entry even when the add is later rejected.
			var out_item = GetItemForced(pId);

			if (!out_item.IsWeightless)
			{
				int tmp_count = StorageItemsCount() + pCount;

				// Example: Size 60, 55 already stored, adding 10 gives 65 > 60. Reject opens the
				// storage dialog and fails. Truncate adds 60 − 55 = 5 and reports 5. NoCheck adds
				// all 10.
				if (tmp_count > out_item.maxCapacity)
				{
					switch (pMethod)
					{
						case ProcessMethod.Reject:

							UIExtendStorageInterface.Show();
							return false;

						case ProcessMethod.Truncate:

							pCount = out_item.maxCapacity - StorageItemsCount();
							if (pCount > 0)
							{
								// The + operator changes the entry held in items, so reassigning
								// the local variable does not detach it.
								out_item += pCount;
							}
							else return false;
							break;
						case ProcessMethod.NoCheck:
							out_item += pCount;
							break;
						default:
							UIExtendStorageInterface.Show();
							return false;
					}
				}
				else out_item += pCount;
			}
			else
			{
				out_item += pCount;
			}

			// Requires Deserialize to have allocated shownItems, and pId must be below maxID + 1.
			bool wasShown = shownItems[pId];
			shownItems[pId] = true;

			OnItemsUpdate(pId, pCount, obj, _type, !wasShown);

			if (pId == ItemDatabase.instance.expId)
			{
				// Runs after the events, so the experience level is checked against the updated
				// count.
				PlayerExperience.check();
			}
			return true;
		}

		public bool AddItem(Item item, GameObject obj = null, ProcessMethod pMethod = ProcessMethod.Reject,
		                    DisplayType _type = DisplayType.Normal)
		{
			return AddItem(item.id, item.Count, obj, pMethod, _type);
		}

		public bool AddItems(IList<Item> items, GameObject obj, ProcessMethod pMethod = ProcessMethod.Reject,
		                     DisplayType _type = DisplayType.Normal)
		{
			// Null or empty input succeeds without changes.
			if (items == null || items.Count == 0) return true;

			// Each item is checked against current storage before any is added.
			if (!CanAddItems(items, pMethod))
			{
				UIExtendStorageInterface.Show();
				return false;
			}
			foreach (Item item in items)
			{
				// Null entries and non-positive counts are skipped here, matching the skip in
				// CanAddItems.
				if (item == null || item.Count <= 0) continue;
				AddItem(item.id, item.Count, obj, pMethod, _type);
			}
			return true;
		}

		public bool AddItems(IList<Item> items) { return AddItems(items, null); }

		public bool RemoveItem(int pId, int rate, GameObject obj, string pStatisticTag)
		{
			var out_item = GetItem(pId);

			// Fails without changes when the item is absent or the removal would take the count
			// below zero.
			if (out_item != null && ItemCount(pId) - rate >= 0)
			{
				out_item -= rate;
				OnItemsUpdate(pId, -rate, obj);

				// Gem spends are tracked under the statistics tag. A missing tag only logs a
				// warning; the removal still succeeds.
				if (pId == Gems.id)
				{
					if (string.IsNullOrEmpty(pStatisticTag))
					{
						Debug.LogWarning("No tag for ruby payment");
					}
					else
					{
						Statistics.TrackEvent("Monetization", pStatisticTag, obj != null ? obj.name : null, rate);
					}
				}
				return true;
			}
			return false;
		}

		public bool RemoveItem(int pId, int rate) { return RemoveItem(pId, rate, null, null); }

		public bool RemoveItem(ItemData _item, int rate, GameObject obj, string pStatisticTag)
		{
			return RemoveItem(_item.id, rate, obj, pStatisticTag);
		}

		public bool RemoveItem(Item _item, int rate, GameObject obj, string pStatisticTag)
		{
			return RemoveItem(_item.id, rate, obj, pStatisticTag);
		}

		public bool RemoveItem(Item _item, GameObject obj, string pStatisticTag)
		{
			return RemoveItem(_item.id, _item.Count, obj, pStatisticTag);
		}

		public bool RemoveItems(IList<Item> items, GameObject obj = null, string pStatisticTag = "")
		{
			// The first pass checks every entry before anything is removed, so a shortfall found
			// there leaves the inventory untouched.
			foreach (Item item in items)
			{
				if (ItemCount(item.id) < item.Count)
					return false;
			}
			foreach (Item item in items)
			{
				RemoveItem(item.id, item.Count, obj, pStatisticTag);
			}
			return true;
		}

		public int ItemCount(int pId)
		{
			var out_item = GetItem(pId);

			if (out_item != null)
			{
				return out_item.Count;
			}
			return 0;
		}

		public int ItemCount(int pId, IList<Item> items)
		{
			var out_item = GetItem(pId, items);

			if (out_item != null)
			{
				return out_item.Count;
			}
			return 0;
		}

		public int itemCount(string pName)
		{
			var out_item = GetItem(pName);

			if (out_item != null)
			{
				return out_item.Count;
			}
			return 0;
		}

		public int totalCount()
		{
			int c = 0;

			foreach (Item item in items)
			{
				// Weightless items do not take up storage.
				if (!item.IsWeightless) c += item.Count;
			}

			return c;
		}

		public void SetItemCount(int pId, int ncount)
		{
			// The event fires before the count changes and carries the new total. If the id is
			// absent, the event still fires but nothing is set.
			OnItemsUpdate(pId, ncount, null);

			var i = GetItem(pId);
			if (i != null)
				i.Count = (ProtectedValue) ncount;
		}

		public bool CanRemoveItems(IList<Item> items, int count = 1)
		{
			if (items != null)
				foreach (Item item in items)
				{
					// count multiplies each requirement. Example: a recipe of 3 wood with count 4
					// needs 12. A null list passes.
					if (ItemCount(item.id) < item.Count*count)
						return false;
				}
			return true;
		}

		public bool CanRemoveItem(Item _item)
		{
			return _item != null ? CanRemoveItem(_item.id, _item.Count) : false;
		}

		public bool CanRemoveItem(int _id, int _count)
		{
			return ItemCount(_id) >= _count;
		}

		/// <summary>
		///     Возвращает количество недостающих предметов
		/// </summary>
		[CanBeNull]
		public Item[] NotEnought(IList<Item> items)
		{
			List<Item> enought_list = new List<Item>();
			int delta;

			foreach (Item _item in items)
			{
				// Example: holding 2 of an item that needs 5 gives delta −3, recorded as a missing
				// count of 3. Returns null when nothing is missing.
				delta = ItemCount(_item.id) - _item.Count;
				if (delta < 0)
					enought_list.Add(new Item(_item.id, -delta));
			}
			if (enought_list.Count == 0) return null;

			return enought_list.ToArray();
		}

		/// <summary>
		///     Возвращает количество недостающих предметов
		/// </summary>
		public int NotEnought(int pId, int totalCount)
		{
			// Example: needing 5 while holding 2 gives 3. Holding enough gives 0.
			int out_count = totalCount - ItemCount(pId);
			return out_count > 0 ? out_count : 0;
		}

		public bool CanAddItem(int pId, int pCount, ProcessMethod pMethod = ProcessMethod.Reject)
		{
			switch (pMethod)
			{
				// Truncate and NoCheck never refuse, because AddItem handles overflow for them.
				case ProcessMethod.Truncate:
				case ProcessMethod.NoCheck:
					return true;
				case ProcessMethod.Reject:
					// The forced lookup can append a zero-count entry. An unknown definition or a
					// weightless item passes. A capacity of 0 is treated as unlimited.
					var item = GetItemForced(pId);
					if (item.Data == null || item.IsWeightless) return true;
					return item.maxCapacity == 0 ||
					       StorageItemsCount() + pCount <= item.maxCapacity;
				default:
					Debug.LogError("Unknown method: " + pMethod);
					break;
			}
			return false;
		}

		public bool CanAddItems(IList<Item> _items, ProcessMethod pMethod = ProcessMethod.Reject)
		{
			// Null fails here. AddItems handles null before calling this, so for it null counts as
			// success.
			if (_items == null) return false;

			foreach (Item item in _items)
			{
				if (item == null || item.Count <= 0) continue;
				if (!CanAddItem(item.id, item.Count, pMethod)) return false;
			}
			return true;
		}

		public override void Deserialize(JsonObject _data)
		{
			items.Clear();
			// The flags are rebuilt to match the database's current maximum id.
			shownItems = new bool[ItemDatabase.instance.maxID + 1];

			JsonArray jData = _data.Get<JsonArray>("i");
			if (jData != null)
			{
				foreach (JsonObject t in jData)
				{
					Item item = new Item(t);
					// Saved entries whose id has no definition are dropped.
					if (item.Data != null)
					{
						items.Add(item);
					}
				}
			}
			else
			{
				// Defaults are used only when the "i" key is absent. A present but empty array
				// leaves the inventory empty.
				foreach (Item itemDefault in itemsDefault)
				{
					items.Add(itemDefault.Clone());
				}
			}

			jData = _data.Get<JsonArray>("s");
			if (jData == null || jData.Count == 0)
			{
				// With no saved shown list, experience, gems, coins and every held item are marked
				// as already received.
				shownItems[ItemDatabase.instance.expId] = true;
				shownItems[ItemDatabase.instance.bankCurrencyId] = true;
				shownItems[ItemDatabase.instance.basicCurrencyId] = true;

				foreach (Item item in items)
				{
					shownItems[item.id] = true;
				}
			}
			else
			{
				foreach (object t in jData)
				{
					int id = t.Cast(0);
					// Saved ids outside the flag array's range are ignored.
					if (shownItems.IsInRange(id))
						shownItems[id] = true;
				}
			}

			storageLevel = _data.Get("lv", 0);
		}

		public override JsonObject Serialize()
		{
			var json = new JsonObject();

			{
				var entries = new JsonArray();
				foreach (Item item in items)
				{
					// Zero-count entries, such as placeholders from GetItemForced, are not saved.
					if (item != null && item.Count != 0)
						entries.Add(item.Serialize());
				}
				json["i"] = entries;

				entries = new JsonArray(shownItems.Length);
				// Only set flags are written, as ids in descending order.
				for (int k = shownItems.Length - 1; k >= 0; k--)
				{
					if (shownItems[k]) entries.Add(k);
				}
				json["s"] = entries;

				json.Add("lv", storageLevel);
			}

			return json;
		}
	}
}
