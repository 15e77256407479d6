namespace Mimenia.SDK.Items
{
	/// <summary>
	/// How PlayerItems adds or removes items; the values besides Reject, NoCheck and Truncate tag the source.
	/// </summary>
	public enum ProcessMethod
	{
		Reject,
		NoCheck,
		Force,
		TryToAddUntilDone,
		Truncate,
		ByCoins,
		Round,
		INSERT,
		Set,
		Refund,
		MachineMoney,
		Achievement,
		Normal,
		Alert,
		Instant
	}
}
