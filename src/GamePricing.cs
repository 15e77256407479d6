/*
 * Converts the time left on a job, or a coin amount, into a price. Both use the same curve: (x /
 * (div·√(x + bonus))) raised to the counter exponent, truncated, plus one. Each input has its own
 * constants. Inputs of zero or less cost 0.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using UnityEngine;
 
public static class GamePricing
{
	private const float timeDiv = 2.3f;
	private const float timeCounter = 0.7f;
	private const float timeBonus = 20f;
	private const float coinDiv = 2.3f;
	private const float coinCounter = 1.03f;
	private const float coinBonus = 12000f;

	public static int SpeedUpPrice(this EntityJob job)
	{
		return job != null ? SpeedUpPrice(QuestType.Building, job.endingTime) : 0;
	}

	public static int SpeedUpPrice(long endingTime)
	{
		return SpeedUpPrice(QuestType.Building, endingTime);
	}

	public static int SpeedUpPrice(QuestType qType, long endingTime)
	{
		// Example: 100 left gives 100/(2.3·√120)≈3.97, then 3.97^0.7≈2.63, truncated to 2, plus 1
		// = 3. Small positive values make the base below 1, so the result is at least 1.
		var timeLeft = (float) (endingTime - Clocks.time);
		if (timeLeft <= 0f)
		{
			return 0;
		}
		return 1 + (int) Mathf.Exp(timeCounter * Mathf.Log(timeLeft / (timeDiv * Mathf.Sqrt(timeLeft + timeBonus))));
	}

	public static int CoinPrice(int coinCount)
	{
		if (coinCount <= 0)
		{
			return 0;
		}
		// Example: 1000 coins gives 1000/(2.3·√13000)≈3.81, then 3.81^1.03≈3.97, truncated to 3,
		// plus 1 = 4.
		return 1 + (int) Mathf.Exp(coinCounter * Mathf.Log(coinCount / (coinDiv * Mathf.Sqrt(coinCount + coinBonus))));
	}
}
