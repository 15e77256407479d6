using Mimenia.SDK;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One day of the daily bonus row: the day's number, its reward (coins or gems) and a mark on the
/// current streak day.
/// </summary>
public class DayItemPrefab : GUIItem
{
	[SerializeField]
	private Text dayText;
	[SerializeField]
	private Text rewardText;
	[SerializeField]
	private Image rewardIcon;
	[SerializeField]
	private GameObject todayMark;

	public int myDay;

	public void Show(int _day)
	{
		myDay = _day;
		var window = UIDailyBonus.Instance;
		var bonus = window.DailyBonusFind(_day);
		bool gems = bonus.Gems > 0;
		dayText.text = (_day + 1).ToString();
		rewardText.text = (gems ? bonus.Gems : bonus.Coins).ToString();
		rewardIcon.sprite = ItemDatabase.instance[gems ? Player.Current.Items.Gems.id : Player.Current.Items.Coins.id].icon;
		todayMark.SetActive(_day == window.InARow);
	}
}
