/*
 * A level-up window that lists the reward for the player's level and what that level unlocks.
 * Opening sets canClose to false and fills the window, so TryClose refuses until SetClose or the
 * close button sets it back to true. Closing posts the level to Facebook if the share check box is
 * ticked, then clears the unlocks panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;

public class UILevelUpInterface : WindowBase
{
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button fbButton;
    [SerializeField]
    private CheckBoxButton checkBoxButton;

    [SerializeField]
    private GroupLayoutPool newItemPanel;
    [SerializeField]
    private Text levelText;
    [SerializeField]
    private GroupLayoutPool rewardItems;

    bool canClose = true;

    public void SetClose()
    {
        canClose = true;
    }

    protected override bool TryClose()
    {
        return canClose;
    }

    protected override void Awake()
    {
        base.Awake();
        fbButton.onClick.AddListener(() => SocialManager.FacebookLogin(AdjustFacebookButton));
        closeButton.onClick.AddListener(() => { canClose = true; this.Close(false); });
    }

    void AdjustFacebookButton()
    {
        // Before login only the Facebook button shows; after login the share check box appears,
        // already ticked. This is also the login callback, so the window updates once login
        // completes.
        bool active = SocialManager.facebookLoggedIn;
        fbButton.gameObject.SetActive(!active);
        checkBoxButton.transform.parent.gameObject.SetActive(active);
        checkBoxButton.Active = active;
    }

    /// <summary>
    /// Static, so ShareWithFriend posts the level that was shown when it runs at close.
    /// </summary>
    static int _currentLevel;
    void Init()
    {
        _currentLevel = Player.Current.level;

        // РЕВАРД
        List<Item> basicReward = PlayerExperience.BasicReward(Player.Current.level);
        int i = 0;
        foreach (Item item in basicReward)
        {
            // Reward slots are taken from the pool by index, one per item, starting at 0.
            ItemPrefab itemPrefabObject = rewardItems.getElement(i, true, true).GetComponent<ItemPrefab>();
            itemPrefabObject.Init(item.id, item.Count.ToString());
            i++;
        }
        AdjustFacebookButton();
        //ЛОНГ НЬЮ-съе
        EntityDatabase.NewsReport report = EntityDatabase.GetNews(_currentLevel);

        List<EntityData> newEntities = report.NewEntities;
        List<ItemData> newReceipes = report.NewReceipes;
        List<EntityDatabase.NewsReport.EntityCapacity> increasedCapacity = report.IncreasedCapacity;

        // One index runs through new entities, then recipes, then capacity increases, so all three
        // fill the same panel in that order; for example, 2 entities and 1 recipe put the recipe
        // in slot 2.
        int j = 0;
        foreach (EntityData entity in newEntities)
        {
            NewItemsPrefab itemPrefab = newItemPanel.getElement(j, true, true).GetComponent<NewItemsPrefab>();
            itemPrefab.InitEntity(entity.id);
            j++;
        }

        foreach (ItemData recipe in newReceipes)
        {
            // Currency recipes are not listed and take no slot.
            if (recipe.Category == ItemCategory.Currency)
                continue;
            else
            {
                NewItemsPrefab itemPrefab = newItemPanel.getElement(j, true, true).GetComponent<NewItemsPrefab>();
                itemPrefab.InitItem(recipe.id);
                j++;
            }
        }

        foreach (EntityDatabase.NewsReport.EntityCapacity capacity in increasedCapacity)
        {
            NewItemsPrefab itemPrefab = newItemPanel.getElement(j, true, true).GetComponent<NewItemsPrefab>();
            itemPrefab.Init(capacity.Entity.id, capacity.Count);
            j++;
        }
        levelText.text = _currentLevel.ToString();
    }

    public void ShareWithFriend()
    {
        if (checkBoxButton.Active)
        {
            SocialManager.FacebookPostLevelUp(_currentLevel);
        }
    }

    public static void Show()
    {
        GUIManager.Instance.GetWindow<UILevelUpInterface>().Open();
    }

    public override void OnOpen()
    {
        canClose = false;
        Init();
    }

    public override void OnClose()
    {
        ShareWithFriend();
        newItemPanel.Clear();
    }
}
