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
    bool loadTabs;
    void LoadEntAndItems()
    {
      foreach (var cat in Categories)
	  {
        var subcats = new List<StorageSubCategory>();
		var allEntetys = new List<EntityData>();
        foreach (Mimenia.SDK.Entities.EntityCategory entCat in cat.EntityCategory)
        {
          allEntetys.AddRange(Player.Current.Entities.GetEntitiesInStorage(entCat));
        }

        var subCatEnt = new StorageSubCategory();
        if (allEntetys.Count > 0)
        {
          EntityData data = allEntetys[0];
          subCatEnt.icon = data.icon;
          subCatEnt.items = null;
		  var listId = new List<int>();
		  for (var i = allEntetys.Count -1; i >=0 ; i--)
		    listId.AddOnce(allEntetys[i].id);
          subCatEnt.entetys = listId.ToArray();
          subcats.Add(subCatEnt);
        }
      
        var items = new List<Item>();
      
        foreach (ItemCategory itemCat in cat.ItemCategory)
        {
          List<Item> item = Player.Current.Items.GetItemTypesByCategory(itemCat);
          if (item != null)
          {
            items.AddRange(item);
          }
        }
      
        var subCatItems = new StorageSubCategory();
        if (items.Count > 0)
        {
          ItemData data = items[0].Data;
          subCatItems.icon = data.icon;
		  subCatItems.items = new int[items.Count];
          subCatItems.entetys = null;
		  for (var i = items.Count-1; i >= 0 ; i--)
		    subCatItems.items[i] = items[i].id;
	      subcats.Add(subCatItems);
        }
      
        cat.SubCategories = subcats.ToArray();
	  }
    }

	void changeCategory(StorageCategories cat = null, StorageSubCategory subCat = null)
	{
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
		  var array_item = currentSubCat.items;
		  
		  if (array_item != null)
		  {
	        for (int i = 0; i < array_item.Length; i++) {
		      var itemCnt = Player.Current.Items.ItemCount(array_item[i]);
	          if (itemCnt > 0)
	          {
		        ShopItem si = items.getElement(i, true) as ShopItem;
	            si.Init(array_item[i], itemCnt);
	            si.ItemActive = (i <5);
	          	si.name = "Storage: " + i;
		  		allItems.AddOnce(si);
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
	          ShopItem si = items.getElement(i, true) as ShopItem;
	          si.Init(listId[i]);
	          si.ItemActive = (i <5);
	          si.name = "Storage: " + i;
	          allItems.AddOnce(si);
			  yield return null;
	        }
	      }
      	}
      }
      LoadAllItems();
    }

    void FillTabs(int pTabNo = 0)
    {
    	var lenCat = Categories.Length;
		var cnt    = 0;
		int tabIcon;
        if (loadTabs)
        {
          for (; cnt < Categories.Length; cnt++)
          {
		     var tab = tabs.getElement(cnt, true, true).GetComponent<TabItem>();
		  	 tab.Reset(cnt == pTabNo);

		  }
		  return;
		}
		else
		foreach (var cat in Categories)
		{
		  if (cnt < 2)
		  {
		  	tabIcon = cnt;
		  }
		  else
		  if (lenCat <= 2)
		  {
		  	tabIcon = 5 - lenCat;
		  }
		  else
		  {
		  	tabIcon = 2;
		  }

		  TabItem tab = tabs.getElement(cnt, true, true).GetComponent<TabItem>();
		  tab.Init(cat.icon, cat.name, tabImages[tabIcon], cnt == pTabNo, cnt, OnTabClick);
		  cnt++; lenCat--;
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

      extendStorageButton.onClick
                         .AddListener(() =>
                         {
                           Close(false);
                           UIExtendStorageInterface.Show();
                         });

      storageProgress.gameObject.SetActive(true);
      storageProgress.calcProgress(Player.Current.Items.StorageItemsCount(),Player.Current.Items.Size);
      LoadEntAndItems();
      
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
