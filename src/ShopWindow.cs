/*
 * Drives the shop window through a single static instance. Show calls open the window,
 * ShopSettings rebuilds the tabs and the list, and changeCategory picks a category and subcategory
 * and restarts loading. LoadItems runs as a coroutine: it starts FillTabs alongside, orders entity
 * ids with FillItems and fills list entries one per frame, then LoadAllItems restores the scroll
 * listener and raises the events. countOfNew is reset on each category change and summed again by
 * FillTabs. The items of a category count as seen once its tab is left or the window closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using static Mimenia.SDK.Player;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class ShopWindow : WindowBase
{
	#region ShopItem

	/// <summary>
	/// Location of an entity within Categories, as indexes and references. Item stays null when the
	/// path was found by entity category.
	/// </summary>
	public class ShopItemPath
	{
		public byte CategoryIndex;
		public ShopCategory Category;
		public byte SubcategoryIndex;
		public ShopSubCategory Subcategory;
		public EntityData Item;
	}

	#endregion

	[SerializeField]
	private Button closeButton;

	[SerializeField]
	private GameObject closeStorageButton;

	[SerializeField]
	private Button storageButton;

	[SerializeField]
	private GroupLayoutPool tabs;

	[SerializeField]
	private GUIList items;

	[SerializeField]
	private Sprite[] tabImages;

	[SerializeField]
	private Sprite[] priceImages;

	[SerializeField]
	private Text newInShopCountText;

	[SerializeField]
	private Text titleText;

	[SerializeField]
	private ScrollRect scroller;

	[SerializeField]
	private ShopCategory[] Categories;

	[SerializeField]
	private GameObject storageProgress;

	private ShopCategory currentCat;

	private ShopSubCategory currentSubCat;

	private int currentCatNo;

	/// <summary>
	/// Entity the window was opened for. ShopSettings jumps to its category and FillItems rotates
	/// the list toward it. OnClose clears it.
	/// </summary>
	private EntityData currentEntityData;

	public static event Action OnCategoryChanged;

	public static event Action OnSubcategoryChanged;

	public static event Action OnAllItemsLoad;

	private List<ShopItem> allItems = new List<ShopItem>();

	/// <summary>
	/// Timer maps to the second sprite, MaxPeople to the third, and every other value to the first.
	/// </summary>
	public static Sprite GetPriceSprite(SpritesEnum name)
	{
		switch (name) {
			case SpritesEnum.Timer: return instance.priceImages[1];
			case SpritesEnum.MaxPeople: return instance.priceImages[2];
			default: return instance.priceImages[0];
		}
	}

	/// <summary>
	/// Scans categories and subcategories from the last one backwards and returns the first hit, so
	/// an id listed twice resolves to its later position. Returns null when no subcategory lists
	/// the id.
	/// </summary>
	[CanBeNull]
	public ShopItemPath GetItemPath(EntityData _entity)
	{
		for (var j = Categories.Length - 1; j >= 0; j--)
		{
			var cat = Categories[j];
			for (var i = cat.SubCategories.Length - 1; i >= 0; i--)
			{
				var subcat = cat.SubCategories[i];
				for (var k = subcat.entetys.Length - 1; k >= 0; k--) {
					if (_entity.id != subcat.entetys[k])
						continue;

					return new ShopItemPath {
						Category = cat,
						CategoryIndex = (byte) j,
						Subcategory = subcat,
						SubcategoryIndex = (byte) i,
						Item = _entity
					};
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Matches a subcategory only by the database category of its first listed entity. Awake builds
	/// each subcategory from one database category, so that entity stands for the whole
	/// subcategory. Returns null when nothing matches.
	/// </summary>
	public ShopItemPath GetItemPath(EntityCategory _category)
	{
		for (var j = Categories.Length - 1; j >= 0; j--)
		{
			var cat = Categories[j];
			for (var i = cat.SubCategories.Length - 1; i >= 0; i--)
			{
				var subcat = cat.SubCategories[i];

				if (EntityDatabase.instance[subcat.entetys[0]].Category != _category) continue;

				return new ShopItemPath {
					Category = cat,
					CategoryIndex = (byte) j,
					Subcategory = subcat,
					SubcategoryIndex = (byte) i
				};
			}
		}
		return null;
	}

	public bool IsCategorySelected(ShopItemPath _path)
	{
		return ReferenceEquals(currentCat, _path.Category);
	}

	public bool IsSubcatSelected(ShopItemPath _path)
	{
		return ReferenceEquals(_path.Subcategory, currentSubCat);
	}

	[NotNull]
	public Button GetCategoryObject(ShopItemPath _path)
	{
		var obj = tabs.getElement(_path.CategoryIndex, false, true);
		if (obj == null) {
			Debug.LogError("GetCategoryObject returned null value!");
			return null;
		}
		return obj.GetComponent<Button>();
	}

	/// <summary>
	/// Returns the Next button of the first ShopSubCategoryItem under the window, and only when the
	/// path's category is open but a different subcategory is shown.
	/// </summary>
	[CanBeNull]
	public Button GetSubcategoryObject(ShopItemPath _path)
	{
		if (IsCategorySelected(_path) == false || IsSubcatSelected(_path))
			return null;

		var target = GetComponentInChildren<ShopSubCategoryItem>();
		return target.Next;
	}

	/// <summary>
	/// Walks list elements from index 0 until one shows the path's item, then scrolls the list to
	/// that element. Returns null when the path's subcategory is not the one shown or no element
	/// shows the item.
	/// </summary>
	public GUIItem GetItemObject(ShopItemPath _path)
	{
		if (IsSubcatSelected(_path) == false)
			return null;

		GUIItem element;

		var i = 0;
		do
		{
			element = i < items.count ? items[i++] : null;
		} while (element != null && ((element as ShopItem).entity != _path.Item));
		
		if (element != null)
			SetRectPosition(element.index);

		return element;
	}

	/// <summary>
	/// Falls back to the first category and its first subcategory when the entity is in no
	/// subcategory.
	/// </summary>
	public void changeCategory(EntityData _entity)
	{
		var path = GetItemPath(_entity);
		if (path == null) {
			changeCategory();
			return;
		}
		changeCategory(path.Category, path.Subcategory);
	}

	public void changeCategory(EntityCategory category)
	{
		var path = GetItemPath(category);
		if (path == null) {
			changeCategory();
			return;
		}
		changeCategory(path.Category, path.Subcategory);
	}

	/// <summary>
	/// Null arguments select the first category and its first subcategory. The scroll listener is
	/// removed so that layout changes during loading don't hide item badges through
	/// CheckShopItemsPos; LoadAllItems adds it back. StopAllCoroutines cancels any earlier
	/// LoadItems and FillTabs, so two loads never fill the list at once. countOfNew starts at zero
	/// because FillTabs sums it again.
	/// </summary>
	private void changeCategory(ShopCategory cat = null, ShopSubCategory subCat = null)
	{
		isLoading = true;
		scroller.onValueChanged.RemoveAllListeners();
		currentCat = cat != null ? cat : Categories[0];
		currentSubCat = subCat != null ? subCat : currentCat.SubCategories[0];
		currentCatNo = Categories.IndexOf(currentCat);
		titleText.text = currentCat.name;
		countOfNew = 0;

		StopAllCoroutines();
		StartCoroutine(LoadItems());
	}

	IEnumerator LoadItems()
	{
		// Tabs fill in their own coroutine, so tab and item setup advance together frame by frame.
		var tabsLoad = StartCoroutine(FillTabs(currentCatNo));

		var listId = FillItems(currentSubCat.entetys);

		items.RefreshList(0);
		allItems.Clear();

		var i = 0;
		while (i < listId.Count)
		{
			var ent = EntityDatabase.instance[listId[i]];

			var shopItem = items.getElement(i, true) as ShopItem;
			// Only the first five entries start active; OnClose later deactivates all of them.
			shopItem.ItemActive = i < 5;
			shopItem.name = "Shop: " + ent.name;
			shopItem.Init(ent);
			allItems.AddOnce(shopItem);

			i++;
			// Filling one entry per frame spreads the setup cost of a long category over several
			// frames.
			yield return null;
		}
		// The counter shows the new items that FillTabs sums over every tab.
		yield return tabsLoad;
		LoadAllItems();
	}

	/// <summary>
	/// On the first pass after ShopSettings, this creates the tabs and gives each its icon,
	/// new-item count, background and click handler. Later passes only reset each tab's selection
	/// and count. Both passes add every category's new-item count to countOfNew.
	/// </summary>
	IEnumerator FillTabs(int pTabNo = 0)
	{
		var catCnt = Categories.Length;
		var catNo = 0;

		if(allTabsLoad)
		{
			foreach (var category in Categories)
			{
				var newItemCnt = Current.NewsInList(ItemsInShopCategoryList(category));
				countOfNew += newItemCnt;

				var tab = tabs.getElement(catNo, false, true).GetComponent<TabItem>();
				tab.Reset(catNo == pTabNo, newItemCnt);

				catNo++;

				yield return null;
			}
		}
		else
		{
			foreach (var category in Categories)
			{
				// catCnt counts the categories not yet handled, including this one. With five
				// categories the backgrounds are 0, 1, 2, 3, 4: the first two tabs get their own
				// sprites, a tab two from the end gets 3, the last gets 4, and any others get 2.
				int backgroundNo;
				if (catNo < 2) backgroundNo = catNo; // если 1-го или 2-го типа
				else if (catCnt <= 2) backgroundNo = 5 - catCnt; // если 4-го типа (Разделитель) всегда не последняя (т.к. 5)
				else backgroundNo = 2; // если типа "кнопочка", но не первый и не второй

				var tab = tabs.getElement(catNo, true, true).GetComponent<TabItem>();
				var newItemCnt = Current.NewsInList(ItemsInShopCategoryList(category));
				countOfNew += newItemCnt;
				tab.Init(category.icon, newItemCnt, tabImages[backgroundNo], (catNo == pTabNo), catNo, OnTabClick);

				catNo++;
				catCnt--;

				yield return null;
			}
			// This flag is set only after the loop completes, so a pass stopped early runs the
			// creating branch again next time.
			allTabsLoad = true;
		}
	}

	/// <summary>
	/// Orders entities with shop packs by unlock level and skips entities that have none. The sort
	/// key is the level plus id/1000, so entity 42 at level 3 sorts as 3.042, ahead of entity 7 at
	/// level 4 (4.007). A key that is already present is skipped.
	/// </summary>
	public static List<int> FillItems(int[] entities)
	{
		var targetList = new SortedList<float, int>();
		var target = instance.currentEntityData == null ? 0 : instance.currentEntityData.id;

		foreach (var id in entities)
		{
			var ent = EntityDatabase.instance[id];
			if (ent.shopPacks.Length == 0)
				continue;

			var buyable = (EntityData.CanBuyResult) EntityHelper.Buyable(ent);

			float level = -1;
			// When the ownership limit is reached, the level comes from the first pack whose
			// maxSelfCount is above the owned count; the level < 0 test keeps that first match. If
			// the limit isn't reached, or no pack qualifies, the first pack's level applies.
			if (buyable.CheckFlag(EntityData.CanBuyResult.FailLimitReached)) {
				foreach (var pack in ent.shopPacks) {
					var count = Current.Entities.GetEntities(ent).Count;
					if (count < pack.maxSelfCount && level < 0)
						level = pack.level;
				}
			}

			if (level < 0)
				level = ent.shopPacks[0].level;

			level += ent.id/1000f;

			if(targetList.ContainsKey(level) == false)
				targetList.Add(level, ent.id);
		}

		var returnList = new List<int>(targetList.Values);

		// For lists of five or more, rotates the list to start one place before the opened-for
		// entity. With [a,b,c,d,e,f] and target d at index 3, index is 2 and the result is
		// [c,d,e,f,a,b]. A target at position 0 or 1, or one missing from the list, leaves the
		// order unchanged.
		if (target > 0)
		{
			var index = returnList.IndexOf(target) - 1;
			if (index > 0 && returnList.Count > index && returnList.Count > 4)
			{
				var head = returnList.GetRange(0, index);
				returnList.RemoveRange(0, index);
				var tail = returnList.GetRange(0, returnList.Count);
				returnList.RemoveRange(0, returnList.Count);
				var rest = new List<int>(returnList);
				returnList.Clear();

				returnList.AddRange(tail);
				returnList.AddRange(head);
				returnList.AddRange(rest);
			}
		}

		return returnList;
	}

	/// <summary>
	/// Ends a load: re-enables badge hiding on scroll, clears the loading flag and raises both
	/// events for listeners that wait for the finished list.
	/// </summary>
	private void LoadAllItems()
	{
		SetNewCountText();

		scroller.onValueChanged.AddListener(CheckShopItemsPos);

		isLoading = false;

		OnAllItemsLoad.Execute();
		OnCategoryChanged.Execute();
	}

	/// <summary>
	/// Marks the category being left as seen before switching; the new category opens at its first
	/// subcategory.
	/// </summary>
	private void OnTabClick(int pCatNo)
	{
		Current.RemoveFromNews(ItemsInShopCategoryList(currentCat));
		changeCategory(Categories[pCatNo]);
	}

	private void OpenStorage()
	{
		StopAllCoroutines();
		OnClose();
		UIStorage.Show();
	}

	private List<int> ItemsInShopCategoryList(ShopCategory shopCategory)
	{
		var ids = new List<int>();
		foreach (var subCat in shopCategory.SubCategories)
			foreach (var entId in subCat.entetys)
				ids.Add(entId);
		return ids;
	}

	/// <summary>
	/// Sums new items across all categories without touching the tabs. ShopSettings uses it for the
	/// counter before any tab is filled.
	/// </summary>
	public int GetCountOfNew()
	{
		var totalNew = 0;
		foreach (var category in Categories)
		{
			var ids = ItemsInShopCategoryList(category);
			var countOfNew = Current.NewsInList(ids);
			totalNew += countOfNew;
		}
		return totalNew;
	}

	private void SetNewCountText()
	{
		// The counter's parent object is hidden whenever nothing is new.
		newInShopCountText.transform.parent.gameObject.SetActive(countOfNew > 0);
		if (countOfNew > 0) {
			newInShopCountText.text = countOfNew.ToString();
		}
	}

	public static void ShowStorage()
	{
		instance.Open();
		instance.OpenStorage();
	}

	public static void Show()
	{
		instance.Init();
	}

	public static void Show(EntityData entity)
	{
		instance.Init(entity);
	}

	/// <summary>
	/// Opens at the first database entry of that category. When there is none, Init gets null and
	/// the shop opens at the last shown category, or at the first one.
	/// </summary>
	public static void Show(EntityCategory category)
	{
		var entity =
			EntityDatabase.instance.entries.Find(t => ((EntityData) t).Category == category) as EntityData;
		Show(entity);
	}

	//Закрытие окна
	public override void OnClose()
	{
		// After the listeners and the opened-for entity are cleared, the next Show sets everything
		// up again through ShopSettings. Items of the last shown category count as seen from here
		// on.
		if (currentCat != null)
			Current.RemoveFromNews(ItemsInShopCategoryList(currentCat));

		scroller.onValueChanged.RemoveAllListeners();
		closeButton.onClick.RemoveAllListeners();
		storageButton.onClick.RemoveAllListeners();
		currentEntityData = null;

		foreach (var tempItem in allItems)
			tempItem.ItemActive = false;
	}

	/// <summary>
	/// Rebuilds the window. Clearing the tabs goes with resetting allTabsLoad, so FillTabs creates
	/// the tabs again. It then sets the counter from GetCountOfNew, rewires the close and storage
	/// buttons, and loads either the last shown category or the one holding currentEntityData.
	/// </summary>
	public void ShopSettings()
	{
		isLoading = false;
		allTabsLoad = false;
		allItems.Clear();
		items.Clear(0);
		tabs.Clear();
		storageProgress.SetActive(false);
		countOfNew = GetCountOfNew();
		SetNewCountText();

		closeStorageButton.SetActive(false);
		closeButton.gameObject.SetActive(true);
		closeButton.onClick.RemoveAllListeners();
		closeButton.onClick.AddListener(() => Close(false));

		storageButton.onClick.RemoveAllListeners();
		storageButton.onClick.AddListener(OpenStorage);
		storageButton.GetComponent<SpriteToggle>().Active = true;

		if (currentEntityData == null)
			changeCategory(instance.currentCat, instance.currentSubCat);
		else
			changeCategory(currentEntityData);
	}

	/// <summary>
	/// currentEntityData must be set before ShopSettings, which reads it to pick the category;
	/// FillItems reads it to rotate the list.
	/// </summary>
	void Init(EntityData entity = null)
	{
		Open();
		currentEntityData = entity;
		ShopSettings();
	}

	#region MonoBehaviour

	/// <summary>
	/// Sets the static instance used by the static Show methods and FillItems. It replaces each
	/// category's configured subcategories with a single subcategory holding every database entity
	/// of that category, in database order, and names the category by localizing its first category
	/// value. Categories with no database entries keep their serialized subcategories.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		instance = this;
		// SetRectPosition moves this transform.
		rect = items.GetComponent<RectTransform>();

		var database = EntityDatabase.instance;

		foreach (var category in Categories)
		{
			var entries = database.GetByCategory(category.Category);
			if (entries.Count == 0)
				continue;

			var entry = (EntityData) entries[0];
			category.name = category.Category[0].ToString().Localize();
			var subCategory = new ShopSubCategory() {
				icon = entry.icon
			};
			category.SubCategories = new[] {
				subCategory
			};
			subCategory.entetys = new int[entries.Count];
			for (var i = entries.Count - 1; i >= 0; i--) {
				subCategory.entetys[i] = entries[i].id;
			}
		}
	}
	#endregion

	public static ShopWindow instance;
	private bool allTabsLoad;
	private int countOfNew;
	private RectTransform rect;

	/// <summary>
	/// Any scroll movement restores the inertia that SetRectPosition turns off, and hides the badge
	/// of every loaded item.
	/// </summary>
	public void CheckShopItemsPos(Vector2 v)
	{
		scroller.inertia = true;

		foreach (var item in allItems) item.HideBage();
	}

	/// <summary>
	/// Moves the list on y toward 132 * index - 30, so index 3 gives 366. An _amount of 1 jumps
	/// there; smaller values move that fraction of the way.
	/// </summary>
	public void SetRectPosition(int _index = 0, float _amount = 1.0f)
	{
		scroller.inertia = false;
		var target = 132 * (_index) - 30;
		rect.localPosition = new Vector3(0, Mathf.Lerp(rect.localPosition.y, target, _amount), 0);
	}
}
