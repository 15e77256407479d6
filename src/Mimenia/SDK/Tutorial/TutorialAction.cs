namespace Mimenia.SDK.Tutorial
{
	/// <summary>
	/// A single tutorial step doing one thing. It asks nothing of the player unless it says otherwise.
	/// </summary>
	public abstract class TutorialAction : TutorialStage
	{
		public override int GetCost()
		{
			return 0;
		}
	}
}
