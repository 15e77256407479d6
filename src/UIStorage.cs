/*
 * Storage window that lists what the player keeps in storage, with one tab per configured
 * category. StorageSettings resets the window, wires its buttons and shows the fill level. It then
 * builds each category's subcategories from stored entities and owned item types, and opens the
 * third category. changeCategory restarts ShowCurrent, which rebuilds the tabs and fills the list
 * one element per frame from the category's first subcategory. LoadAllItems then re-attaches the
 * scroll listener that hides badges and clears isLoading. Show works through the static current
 * set in Awake, so the window must have woken before Show is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;

public class UIStorage : WindowBase
{
    #region Fields
    [SerializeField]    StorageCategories[] Categories;
    [SerializeField]	GameObject          closeStorageButton;
    [SerializeField] 	Button              closeButton;
    [SerializeField]	Button              shopButton;
    [SerializeField]	GroupLayoutPool     tabs;
    [SerializeField]	GUIList             items;
    [SerializeField]	Sprite[]            tabImages;
    [SerializeField]	Sprite[]            priceImages;
    [SerializeField]	Text                titleText;
	[SerializeField]	ScrollRect          scroller;
	[SerializeField]	StorageProgressBar  storageProgress;
	[SerializeField]	Button              extendStorageButton;
    
    
	StorageCategories  currentCat;
	StorageSubCategory currentSubCat;
	int                currentCatNo;
    #endregion
    #region Implementation
	List<ShopItem> allItems = new List<ShopItem>();
    public static UIStorage current;
    /// <summary>
    /// False until the tabs have been built once; after that FillTabs only changes the selection.
    /// StorageSettings sets it back to false so each open rebuilds them.
    /// </summary>
    bool loadTabs;
    /// <summary>
    /// Each category gets up to two subcategories, entities first and then items, and an empty one
    /// is left out, so SubCategories can hold zero, one or two entries.
    /// </summary>
    void LoadEntAndItems()
    {
      foreach (var cat in Categories)
	  {
        var subcats = new List<StorageSubCategory>();
		var storedEntities = new List<EntityData>();
        foreach (Mimenia.SDK.Entities.EntityCategory entCat in cat.EntityCategory)
        {
          storedEntities.AddRange(Player.Current.Entities.GetEntitiesInStorage(entCat));
        }

        var subCatEnt = new StorageSubCategory();
        if (storedEntities.Count > 0)
        {
          EntityData data = storedEntities[0];
          subCatEnt.icon = data.icon;
          subCatEnt.items = null;
		  var listId = new List<int>();
		  // Walking backwards with AddOnce keeps one copy of each entity id, ordered from the last
		  // stored entity to the first.
		  for (var i = storedEntities.Count -1; i >=0 ; i--)
		    listId.AddOnce(storedEntities[i].id);
          subCatEnt.entetys = listId.ToArray();
          subcats.Add(subCatEnt);
        }
      
        var categoryItems = new List<Item>();
      
        foreach (ItemCategory itemCat in cat.ItemCategory)
        {
          List<Item> itemTypes = Player.Current.Items.GetItemTypesByCategory(itemCat);
          if (itemTypes != null)
          {
            categoryItems.AddRange(itemTypes);
          }
        }
      
        var subCatItems = new StorageSubCategory();
        if (categoryItems.Count > 0)
        {
          ItemData data = categoryItems[0].Data;
          subCatItems.icon = data.icon;
		  subCatItems.items = new int[categoryItems.Count];
          subCatItems.entetys = null;
		  // Each id goes to its own index, so the array keeps the order of categoryItems despite
		  // the reverse loop.
		  for (var i = categoryItems.Count-1; i >= 0 ; i--)
		    subCatItems.items[i] = categoryItems[i].id;
	      subcats.Add(subCatItems);
        }
      
        cat.SubCategories = subcats.ToArray();
	  }
    }

	void changeCategory(StorageCategories cat = null, StorageSubCategory subCat = null)
	{
	  // The scroll listener stays off while loading and LoadAllItems adds it back, so badge hiding
	  // does not react to a half-built list; StopAllCoroutines cancels any fill still running for
	  // the previous category.
	  this.isLoading = true;
  	  this.scroller.onValueChanged.RemoveAllListeners();
	  currentCat = cat ?? Categories[0];
	  currentCatNo =  Array.IndexOf(Categories, currentCat);
	  titleText.text	= currentCat.name.Localize();
      StopAllCoroutines();
      StartCoroutine(ShowCurrent());
	}

	public IEnumerator ShowCurrent()
    {
      items.RefreshList(0);
	  allItems.Clear();
	  FillTabs(currentCatNo);
      yield return null;
	  // Only the first subcategory is shown, so a category that has stored entities shows them and
	  // never its item types.
	  if (currentCat.SubCategories.Length>0)
	  {
	  	currentSubCat = currentCat.SubCategories[0];
	  }
	  else
	  {
	  	currentSubCat = null;
	  }
      if (currentSubCat != null)
      {
	    if (currentSubCat.items != null)
	    {
		  var itemIds = currentSubCat.items;
		  
		  if (itemIds != null)
		  {
	        for (int i = 0; i < itemIds.Length; i++) {
		      var itemCnt = Player.Current.Items.ItemCount(itemIds[i]);
	          // Item ids the player owns none of get no element, but the loop still waits a frame
	          // for each of them.
	          if (itemCnt > 0)
	          {
		        ShopItem shopItem = items.getElement(i, true) as ShopItem;
	            shopItem.Init(itemIds[i], itemCnt);
	            // Only the first five elements are marked active.
	            shopItem.ItemActive = (i <5);
	          	shopItem.name = "Storage: " + i;
		  		allItems.AddOnce(shopItem);
	          }
		  	  yield return null;
		  	}
		  }
	    }
	    else
	    if (currentSubCat.entetys != null)
	    {
	  	  var listId = ShopWindow.FillItems(currentSubCat.entetys);

	      if (listId != null && listId.Count>0)
	      {
	        for (var i=0; i < listId.Count; i++)
	        {
	          ShopItem shopItem = items.getElement(i, true) as ShopItem;
	          shopItem.Init(listId[i]);
	          shopItem.ItemActive = (i <5);
	          shopItem.name = "Storage: " + i;
	          allItems.AddOnce(shopItem);
			  yield return null;
	        }
	      }
      	}
      }
      LoadAllItems();
    }

    void FillTabs(int pTabNo = 0)
    {
    	var categoriesLeft = Categories.Length;
		var tabIndex = 0;
		int tabIcon;
        if (loadTabs)
        {
          for (; tabIndex < Categories.Length; tabIndex++)
          {
		     var tab = tabs.getElement(tabIndex, true, true).GetComponent<TabItem>();
		  	 tab.Reset(tabIndex == pTabNo);

		  }
		  return;
		}
		else
		foreach (var cat in Categories)
		{
		  // Example with five categories: tabs 0 and 1 take images 0 and 1, tab 2 (three left)
		  // takes 2, tab 3 (two left) takes 5 - 2 = 3, and tab 4 takes 4; in a longer list every
		  // middle tab takes image 2.
		  if (tabIndex < 2)
		  {
		  	tabIcon = tabIndex;
		  }
		  else
		  if (categoriesLeft <= 2)
		  {
		  	tabIcon = 5 - categoriesLeft;
		  }
		  else
		  {
		  	tabIcon = 2;
		  }

		  TabItem tab = tabs.getElement(tabIndex, true, true).GetComponent<TabItem>();
		  tab.Init(cat.icon, cat.name, tabImages[tabIcon], tabIndex == pTabNo, tabIndex, OnTabClick);
		  tabIndex++; categoriesLeft--;
		  loadTabs = true;
		}
    }
	
	void LoadAllItems()
    {
      scroller.onValueChanged.AddListener(CheckShopItemsPos);
      isLoading = false;
    }

    void OpenShop()
    {
      StopAllCoroutines();
	  // OnClose here only removes the shop and extend listeners before the shop window is shown.
	  OnClose();
      ShopWindow.Show();
    }

    void OnTabClick(int pCatNo)
    {
      changeCategory(Categories[pCatNo]);
    }

    public void CheckShopItemsPos(Vector2 v)
    {
      foreach (var item in allItems)
      {
        item.HideBage();
      }
    }

    public void StorageSettings()
    {
      this.isLoading = false;
	  loadTabs = false;

      allItems.Clear();
      items.Clear();
      tabs.Clear();

      closeStorageButton.SetActive(false);
      closeButton.gameObject.SetActive(true);
      closeButton.onClick.RemoveAllListeners();
      closeButton.onClick.AddListener(() => { Close<ShopWindow>(); OnClose(); });

      shopButton.onClick.RemoveAllListeners();
      shopButton.onClick.AddListener(OpenShop);
      shopButton.GetComponent<SpriteToggle>().Active = false;

      // This listener is added on every StorageSettings call, and OnClose removes it again.
      extendStorageButton.onClick
                         .AddListener(() =>
                         {
                           Close(false);
                           UIExtendStorageInterface.Show();
                         });

      storageProgress.gameObject.SetActive(true);
      storageProgress.calcProgress(Player.Current.Items.StorageItemsCount(),Player.Current.Items.Size);
      LoadEntAndItems();
      
      // Opens on the third category, so Categories needs at least three entries.
      currentCat = Categories[2];
      changeCategory(currentCat);
    }

    public override void OnClose()
    {
      shopButton.onClick.RemoveAllListeners();
      extendStorageButton.onClick.RemoveAllListeners();
    }
    #endregion
    #region Lifecycle
    protected override void Awake()
    {
      base.Awake();
      current = this;
    }

    void Init()
    {
      StorageSettings();
    }

    public static void Show()
    {
      current.Init();
    }
    #endregion
}
