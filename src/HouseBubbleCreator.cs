/*
 * Drives the bubbles shown above the local player's producers, using static events wired up once
 * when the game loads. A ready producer shows its output: a single coin or goods bubble if such a
 * drop exists, otherwise one icon per drop. An idle business or farm shows a sleeping indicator,
 * and starting or collecting a job clears every bubble on that producer. While the player drags a
 * producer, each idle producer of the matching kind shows the first ingredient of its first
 * recipe. Every handler ignores entities whose player is not the current one.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using System;
using System.Collections.Generic;
using UnityEngine;

public static class HouseBubbleCreator
{
    [RuntimeInitializeOnLoadMethod]
    private static void Init()
    {
        EntityProducer.OnReady += ShowBubble;
        EntityProducer.OnIdle += OnIdle;
        EntityProducer.OnCollect += OnStart;
        EntityProducer.OnStart += OnStart;
        UIEventManager.OnProducerDragStart += OnProducerDragStart;
    }

    private static void OnProducerDragStart(EntityBase entity)
    {
        if (!entity.Player.IsCurrent())
            return;

        if (entity is EntityBuilder)
            return;

        // Farms match only farms with the same IsAnimal value; any other category matches every
        // entity of the dragged entity's category.
        List<EntityBase> list = entity.EntityData.Category == EntityCategory.Farm ?
            entity.Player.Entities.GetEntities(e => 
            {
                EntityFarm farm = e as EntityFarm;
                return farm != null && farm.IsAnimal == ((EntityFarm)entity).IsAnimal;
            }) 
            : entity.Player.Entities.GetEntities(entity.EntityData.Category);

        foreach(EntityBase building in list)
        {
            EntityProducer producer = building as EntityProducer;
            if (producer != null && producer.IsIdle())
            {
                var recipes = producer.jobs.Settings.RecipeList;
                if (recipes.Count > 0)
                {
                    // Only the first recipe's first component is shown, with its count and icon;
                    // producers with no recipes get no bubble.
                    var recipe = recipes[0];
                    var item = recipe.Components[0];

                    Bubbles.ShowCustom(building.BubbleNode, "reciept", new[] { Bubbles.BItem((int)item.Count, item.Data.icon) });
                }          
            }
        }
    }

    private static void OnStart(EntityProducer _entityProducer)
    {
        if (!_entityProducer.Player.IsCurrent())
        {
            return;
        }
        Bubbles.HideAll(_entityProducer.BubbleNode);
    }

    private static void OnIdle(EntityProducer _entityProducer)
    {
        if (!_entityProducer.Player.IsCurrent())
        {
            return;
        }

        Bubbles.Hide(_entityProducer.BubbleNode, "ind", 0f);

        if (_entityProducer is EntityBusiness || _entityProducer is EntityFarm)
        {
            Bubbles.ShowCustom(_entityProducer.BubbleNode, "ind", new[] { Bubbles.BZzz() });
        }
        else
        {
            Bubbles.Hide(_entityProducer.BubbleNode, "ind", 0f);
        }
    }

    private static void ShowBubble(EntityProducer _house)
    {
        if (!_house.Player.IsCurrent())
            return;

        Transform t = _house.BubbleNode;
        if (t == null) return;
        Bubbles.Hide(t, "ind", 0f);
        EntityDrop[] drop = _house.GetDrop();
        if (drop.Length == 0)
            return;
        Bubble[] indicators = new Bubble[drop.Length];
        // Walks the drops from last to first. The first coin or goods drop met this way replaces
        // everything with a single profit bubble and returns; otherwise each slot gets that drop's
        // icon in its original order.
        for (int i = indicators.Length - 1; i >= 0; i--)
        {
            if (drop[i].AsItem.id == Player.Current.Items.Coins.id)
            {
                Bubbles.ShowCustom(t, "profit", new[] { Bubbles.BCoin() });
                return;
            }
            if (drop[i].AsItem.id == Player.Current.Items.Goods.id)
            {
                Bubbles.ShowCustom(t, "profit", new[] { Bubbles.BGood() });
                return;
            }
            indicators[i] = Bubbles.BIcon(drop[i].AsItem.icon);
        }
        Bubbles.ShowCustom(t, "ind", indicators);
    }
}
