namespace Mimenia.SDK.Tutorial
{
	/// <summary>
	/// A step of a tutorial or quest, as listed by its controller.
	/// </summary>
	public interface ITutorialStage
	{
	}
}
