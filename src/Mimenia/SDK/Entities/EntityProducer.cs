/*
 * Base for buildings that turn recipes into drops through a job queue. StartJob takes the
 * ingredients from the player's items, or routes them through Payment and queues the job on
 * success. The queue's begin and finish events then drive the animator and the static OnStart and
 * OnReady events. TryCollect claims all drops with multipliers from neighbouring decorations and
 * the fence bonus, then raises OnCollect and OnIdle. Ready, idle and working are read only from
 * the queue.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using JetBrains.Annotations;
using Mimenia.SDK.Fences;

namespace Mimenia.SDK.Entities
{
    [RequireComponent(typeof(ComponentJobQueue))]
    public abstract class EntityProducer : EntityBase
    {
        /// <summary>
        /// Fetched in Init together with map; the methods that use them assume Init has run.
        /// </summary>
        public ComponentJobQueueData jobs { get; protected set; }
        protected ComponentMapObjectData map;

        protected override void Init()
        {
            base.Init();

            jobs = GetData<ComponentJobQueueData>();
            map = GetData<ComponentMapObjectData>();

            var anim = GetData<ComponentAnimatorData>();

            if (anim != null)
            {

                jobs.OnProduceBegin += (_data, _job) => anim.SwitchToState("start");
                // "end" plays only when no further job remains queued, so a chain of jobs keeps
                // the "start" animation running.
                jobs.OnProduceFinish += (_data, _job) =>
                {
                    if (!_data.GotJob())
                    {
                        anim.SwitchToState("end");
                    }
                };
            }


            jobs.OnProduceBegin += (data, job) =>
            {
                OnStart.Execute(this);
            };
            jobs.OnProduceFinish += (data, job) =>
            {

                OnReady.Execute(this);
            };

            
        }

        protected override void OnViewEnable()
        {
            // Re-raises OnReady or OnIdle for the current queue state whenever the view is
            // enabled.
            if (IsReady())
            {
                OnReady.Execute(this);
            }
            if (IsIdle())
            {
                OnIdle.Execute(this);
            }

        }

        private void JobsOnOnProduceBegin(ComponentJobQueueData componentJobQueueData, EntityJob entityJob)
        {
            StartDisney();
        }

        private void JobsOnOnProduceFinish(ComponentJobQueueData componentJobQueueData, EntityJob entityJob)
        {
            map.StopDisney();
        }

        private void StartDisney()
        {
            if (CBQuestManager.currentFestivalMultiplier > 1.0f && jobs.GetCurrentJob() != null)
            {
                map.StartDisney();
            }
        }

        void CBQuestManager_OnFestivalEnd()
        {
            map.StopDisney();
        }

        public void StartJob(ItemCraftData _recipe)
        {
            // Only an idle producer accepts a job; a queued job or an unclaimed drop makes this
            // return without effect.
            if (!IsIdle()) return;

            if (_recipe == null)
            {
                Debug.LogError("Reciece is null for " + EntityData);
                return;
            }

            // When the items cannot be removed directly, payment is requested, and the job is
            // queued and OnStart raised only in its success callback; the direct path pumps the
            // map object and queues at once.
            if (!Player.Items.RemoveItems(_recipe.Components))
            {
                Payment.Pay(_recipe.Components, () =>
                {
                    jobs.AddJob(_recipe);
                    OnStart.Execute(this);
                }, null, null, tag: "Job " );


                return;
            }

            map.Pump();
            jobs.AddJob(_recipe);

        }

        public void StartJob()
        {
            ItemCraftData recipe = null;
            // Uses the first configured recipe; with an empty list the null recipe is logged as an
            // error by the overload above.
            if (jobs.Settings.RecipeList.Count > 0)
                recipe = jobs.Settings.RecipeList[0];
            StartJob(recipe);
            
        }

        public void StartJob(ItemData _item)
        {
            var recipe = _item.GetRecipe(EntityData);
     
            StartJob(recipe);
        }

        public bool IsReady() { return jobs.GotDrop(); }
        public bool IsIdle() { return !jobs.GotJob() && !jobs.GotDrop(); }

        public bool IsWorking() { return jobs.GotJob(); }

        [NotNull] public EntityDrop[] GetDrop() { return jobs.GetDrop(); }

        public static event Func<EntityProducer, bool> OnTryCollect;

        public static event Action<EntityProducer> OnReady;
        public static event Action<EntityProducer> OnCollect;
        public static event Action<EntityProducer> OnIdle;
        public static event Action<EntityProducer> OnStart;

        public struct BonusValue
        {
            public float CoinKoef;
            public float GoodsKoef;

            public BonusValue(float _coin, float _goods)
            {
                CoinKoef = _coin;
                GoodsKoef = _goods;
            }
        }

        /// <summary>
        /// Starts both multipliers at 1 and adds the bonus of each decoration found on a bonus
        /// node; coins also get the fence bonus for this entity. Example: decorations with coin
        /// bonuses 0.1 and 0.05 and no fence bonus give coins 1.15. Returns null when no map object
        /// exists.
        /// </summary>
        [CanBeNull] public Dictionary<ItemData, float> GetBonusKoef()
        {
            if (map == null || map.mapObject == null)
            {
                return null;
            }
            float coin = 1f;
            float goods = 1f;

            foreach (var node in map.mapObject.BonusNodes)
            {

                if (node.mapObject == null)
                {
                    continue;
                }

                var decoration = node.mapObject.data.Entity as EntityDecoration;

                if (decoration == null) continue;

                coin += decoration.CoinBonus;
                goods += decoration.GoodsBonus;
            }

            coin += HouseFenceBuilder.Instance.GetCoinBonus(map.mapObject.data.Entity.ID);

            var bonus = new Dictionary<ItemData, float>();
            bonus.Add(Player.Items.Coins.Data, coin);
            bonus.Add(Player.Items.Goods.Data, goods);

            return bonus;
        }

        public bool TryCollect()
        {
            if (!IsReady()) return false;

            // OnTryCollect subscribers are combined in Any mode with true passed as the default; a
            // false result cancels collection.
            var result = OnTryCollect.Execute(this, Extensions.FuncMode.Any, true);

            if (!result) return false;

            // Drop counts are scaled by the GetBonusKoef multipliers; a failed claim returns false
            // before any event is raised.
            if (!jobs.ClaimDropAll(_dropCountKoefs: GetBonusKoef()))
            {
                return false;
            }

            map.Pump();
            OnCollect.Execute(this);
            OnIdle.Execute(this);

            return true;
        }
    }
}
