/*
 * Boat upgrade window: Set opens it with a list of required items and an upgrade callback, shows
 * the current and next capacity when a level is given, and fills one BuyItemPrefab per item. The
 * upgrade button runs the callback and then closes the window; closing clears the item list.
 */
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIUpgradeTouristBoatInterface : WindowBase
{
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button upgradeButton;
    [SerializeField]
    private GUIList needsPrefab;
    [SerializeField]
    private Text currentLevel;
    [SerializeField]
    private Text nextLevel;

    IList<Item> needs;
    Action onUpgrade;

    private void CloseWindow()
    {
        Close();
    }

    private void Upgrade()
    {
        Close();
    }

    protected void Init()
    {
        int counter = 0;
        foreach(var need in needs)
        {
            (needsPrefab.getElement(counter) as BuyItemPrefab).Init(need, Init);
            counter++;
        }
    }

    public void Set(IList<Item> needs, Action onUpgrade, int currentLevelBoat = -1)
    {
        Open();

        this.needs = needs;
        this.onUpgrade = onUpgrade;

        // A level of -1 means no level, and Show always passes it, which hides both labels. A
        // level of 3 would read capacity 3 and an upgrade to 4.
        currentLevel.enabled = currentLevelBoat > -1;
        nextLevel.enabled = currentLevelBoat > -1;
        if (currentLevelBoat > -1)
        {
            currentLevel.text = string.Format(Language.Get("current_boat_capacity"), currentLevelBoat);
            nextLevel.text = string.Format(Language.Get("upgrade_boat_to"), currentLevelBoat + 1);
        }

        Init();
    }

    protected override void Awake()
    {
        closeButton.onClick.AddListener(CloseWindow);
		upgradeButton.onClick.AddListener (() => {			
				if (onUpgrade != null)
					onUpgrade ();
				Upgrade ();
		});
		
        base.Awake();
    }

	public override void OnClose()
	{    
        needsPrefab.Clear ();
	}

    public static void Show(IList<Item> items, Action onUpgrade)
    {
        GUIManager.Instance.GetWindow<UIUpgradeTouristBoatInterface>().Set(items, onUpgrade);
    }
}
