/*
 * A producer that keeps itself busy: it tries to start its first recipe on Start, after loading
 * and after every drop claim, and StartJob returns early unless the house is idle.
 */
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    [RequireComponent(typeof(ComponentMapObject))]
    public class EntityHouse : EntityProducer
    {
        protected override void Init()
        {
            base.Init();
            jobs.OnDropsClaimed += _data => StartJob();
        }

        public override void Start()
        {
            base.Start();
            StartJob();
        }

        public override void Deserialize(Prime31.JsonObject _data)
        {
            base.Deserialize(_data);
            StartJob();
        }
    }
}
