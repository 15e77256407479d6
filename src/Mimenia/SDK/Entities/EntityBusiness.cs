/*
 * Adds animator cues to a producer: "start" on each enqueued job and "end" on each finished job,
 * on top of the base producer's own cues. After loading, it waits for the colliders-activated
 * event and, if a job is still queued, switches to "start".
 */
namespace Mimenia.SDK.Entities
{
    public class EntityBusiness : EntityProducer
    {
        protected override void Init()
        {
            base.Init();

            var anim = GetData<ComponentAnimatorData>();

            if (anim != null)
            {
                jobs.OnProduceEnqueue += (_data, _job) => anim.SwitchToState("start");
                jobs.OnProduceFinish += (_data, _job) => anim.SwitchToState("end");
            }
        }

        public override void Deserialize(Prime31.JsonObject _data)
        {
            base.Deserialize(_data);

            MapObject.OnAllCollidersActivated += TurnOnAnimations;
        }

        void TurnOnAnimations()
        {
            if (jobs.GotJob())
            {
                var anim = GetData<ComponentAnimatorData>();
                if (anim != null)
                {
                    anim.SwitchToState("start");
                }
            }
            // Unsubscribes itself, so this runs at most once per subscription made in Deserialize.
            MapObject.OnAllCollidersActivated -= TurnOnAnimations;
        }
    }
}
