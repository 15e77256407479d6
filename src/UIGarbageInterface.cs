/*
 * Runs the feed window for garbage entities: the clicked entity is put first among all entities of
 * its category, one drag item is built for the item the garbage requires, and a drop on a matching
 * garbage object collects it. SetTargets and SetUIInfo set up targets, isFirst and itemId, which
 * DragHandle and CheckGarbage read later. When Collect() returns false, the required item is
 * charged through Payment.Pay and, in its callback, the garbage is recorded and collected with
 * Collect(true).
 */
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;

public class UIGarbageInterface : UIFeedBase
{
    #region public fields

    public bool IsQuestRequired;
    public QuestData QuestRequired;
    public StringLocale OnBlockedMessage;

    #endregion

    #region private fields

    /// <summary>
    /// True from SetTargets until the first accepted drop; while true, only the entity the window
    /// was opened for accepts a drop.
    /// </summary>
    private bool isFirst;
    /// <summary>
    /// Id of the item the opened garbage requires; CheckGarbage skips garbage that requires any
    /// other item.
    /// </summary>
    private int itemId;

    #endregion
    
    #region private methods

    protected override bool DragHandle(GameObject _mouseObject, int _reciepeId)
    {
        EntityGarbage entityGarbage = CheckGarbage(_mouseObject);
        if (isFirst && entityGarbage != null && target != entityGarbage) return false;

        if (entityGarbage != null)
        {
            isFirst = false;

            HidePanelAndItems();

            if (!entityGarbage.Collect())
            {
                Payment.Pay(
                    new List<Item> { new Item(entityGarbage.ItemRequired) },
                    () =>
                    {
                        AddInCollectedItem(entityGarbage);

                        entityGarbage.Collect(true);
                    }, null, null, "Harvest: Garvage");
                // The window closes and the drag is reported as handled as soon as Pay is called.
                Close();
                return true;
            }

            AddInCollectedItem(entityGarbage);
        }

        // A direct collect also ends here, so only the payment path returns true.
        return false;
    }

    protected override void InitReciept(List<ItemCraftData> _reciept)
    {
        var counter = -1;
        // More than one recipe uses the two-item layout; recipes beyond the available positions
        // keep their default local position.
        var positions = _reciept.Count > 1 ? GetPosition(ItemCount.Two) : GetPosition(ItemCount.One);

        foreach (var recipe in _reciept)
        {
            var dragItem = RecieptItems.getElement(++counter, true, true).GetComponent<DragItemPrefab>();

            var icon = GetSawingIcon(target);
            // Takes the first component's icon and id when the recipe has components, otherwise
            // the recipe item's own; a non-null sawing icon replaces the icon.
            var itemIcon = recipe.Components.Count > 0 ? recipe.Components[0].Data.icon : recipe.Item.Data.icon;
            var id = recipe.Components.Count > 0 ? recipe.Components[0].id : recipe.Item.id;

            dragItem.InitGarbage(icon ?? itemIcon, target.EntityData.Category, Player.Current.Items.ItemCount(id), true, id);

            if (counter < positions.Length)
            {
                dragItem.transform.localPosition = positions[counter];
            }
        }

        // Farm and Factory both raise OnProducerDragStart for the target; other categories raise
        // nothing.
        switch (target.EntityData.Category)
        {
            case EntityCategory.Farm:
                Extensions.Execute(UIEventManager.OnProducerDragStart, target);
                break;

            case EntityCategory.Factory:
                Extensions.Execute(UIEventManager.OnProducerDragStart, target);
                break;
        }
    }

    #endregion

    #region Utils

    private EntityGarbage CheckGarbage(GameObject _object)
    {
        foreach (EntityBase entity in targets)
        {
            var garbage = (EntityGarbage)entity;
            if (!IsInCollectedItem(entity) && entity.ViewObject != null && entity.ViewGameObject == _object && itemId == garbage.ItemRequired.id) return garbage;
        }

        return null;
    }

    #endregion

    #region Helpers

    protected override void SetTargets(EntityBase _entity)
    {
        // The opened entity is removed from the category list and placed in slot 0, so the rest
        // follow in list order without repeating it.
        var list = Player.Current.Entities.GetEntities(_entity.EntityData.Category);
        targets = new EntityBase[list.Count];

        list.Remove(_entity);
        targets[0] = _entity;

        for (var i = 0; i < list.Count; i++) targets[i + 1] = list[i];

        isFirst = true;
    }

    protected override void SetUIInfo(ref FeedUIResult _info)
    {
        var garbage = (EntityGarbage)target;

        itemId = garbage.ItemRequired.id;

        _info.Receipes = new List<ItemCraftData>
        {
            new ItemCraftData(garbage.ItemRequired)
        };

        ShowPanel();
    }

    #endregion

    #region static methods

    public static void Show(EntityBase entity)
    {
        GUIManager.Instance.GetWindow<UIGarbageInterface>().Open();
        GUIManager.Instance.GetWindow<UIGarbageInterface>().Init(entity);
    }

    #endregion
}
