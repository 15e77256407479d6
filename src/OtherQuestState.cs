/// <summary>
/// State of a delivery, train or festival quest and of each of its tasks; sbLoad is a task being loaded.
/// </summary>
public enum OtherQuestState
{
	active,
	sbLoad,
	done
}
