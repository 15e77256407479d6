/// <summary>
/// An entity told when a tutorial walks its unit somewhere and when the walk ends.
/// </summary>
public interface TutorialActionMoveReactor
{
	void TutorialMoveBegin();
	void TutorialMoveEnd();
}
