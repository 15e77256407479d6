/*
 * A confirmation window that lists the items an upgrade needs and runs a caller's action when
 * confirmed. Show passes the items and the action to Set. Set opens the window, stores the values,
 * fills one ItemPrefab per item and sets the title and question, either from the boat repair keys
 * or from keys the caller gives. The upgrade button runs the action and then Upgrade, which closes
 * the window. OnClose removes the listeners and clears the item list, so the next Set starts
 * empty.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;
using Item = Mimenia.SDK.Items.Item;

public class UIRepairBoatInterface : WindowBase {
    [SerializeField] protected Button closeButton;
    [SerializeField] protected Button upgradeButton;
    [SerializeField] protected GUIList needsPrefab;
    [SerializeField] protected Text questionText;
    [SerializeField] protected Text titleText;
    protected IList<Item> needs;
    Action onUpgrade;

    public virtual void Upgrade() {
        Close();
    }

    /// <summary>
    /// Fills cells from index 0 in the order of needs and touches no cells past the item count.
    /// </summary>
    protected void Init() {
        int index = 0;
        foreach (Item item in needs) {
            (needsPrefab.getElement(index, true) as ItemPrefab).Init(item);
            index++;
        }
    }

    /// <summary>
    /// Uses the fixed boat repair locale keys.
    /// </summary>
    public void Set(IList<Item> needs, Action onUpgrade, int currentLevelBoat = -1) {
        Open();
        this.needs = needs;
        this.onUpgrade = onUpgrade;
        Init();
        questionText.text = Language.Get("repair_boat_question");
        titleText.text = Language.Get("repair_boat_title");
    }

    /// <summary>
    /// Same as the public Set, but the title and question come from the locale keys passed in.
    /// </summary>
    private void Set(IList<Item> needs, Action onUpgrade, string title, string question) {
        Open();
        this.needs = needs;
        this.onUpgrade = onUpgrade;
        Init();
        questionText.text = Language.Get(question);
        titleText.text = Language.Get(title);
    }

    public override void OnOpen() {
        closeButton.onClick.AddListener(() => Close());

        // The stored action may be null and runs before Upgrade closes the window.
        upgradeButton.onClick.AddListener(() => {
            if (onUpgrade != null)
                onUpgrade();
            Upgrade();
        });
    }

    public override void OnClose() {
        closeButton.onClick.RemoveAllListeners();
        upgradeButton.onClick.RemoveAllListeners();
        needsPrefab.Clear();
    }

    public static void Show(IList<Item> items, Action onUpgrade) {
        GUIManager.Instance.GetWindow<UIRepairBoatInterface>().Set(items, onUpgrade);
    }

    /// <summary>
    /// Lets other windows reuse this one with their own text keys.
    /// </summary>
    public static void Show(IList<Item> items, Action onUpgrade, string title, string question) {
        GUIManager.Instance.GetWindow<UIRepairBoatInterface>().Set(items, onUpgrade, title, question);
    }
}
