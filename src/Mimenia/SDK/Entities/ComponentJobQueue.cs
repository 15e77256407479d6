/*
 * Entity component descriptor for the job queue, tagged for per-second updates and paired with its
 * settings and data types.
 */
namespace Mimenia.SDK.Entities
{
  [ComponentUpdate(UpdateEvent.PerSecond)]
  public class ComponentJobQueue : ComponentBase<ComponentJobQueueSettings, ComponentJobQueueData>
  {
    public override string NameShort()
    {
      return "JOB";
    }

    public override string NameFull()
    {
      return "Job Queue";
    }
  }
}
