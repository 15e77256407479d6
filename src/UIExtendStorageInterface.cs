/*
 * Shows how full storage is, the next capacity and the items the upgrade costs, and tries the
 * upgrade when its button is pressed. Opening runs LoadItems, which fills the progress bar, the
 * label, the button state and one price entry per required item.
 */
using System.Collections;
using Mimenia.SDK.GUI;
using static Mimenia.SDK.Player;
using UnityEngine;
using UnityEngine.UI;

public class UIExtendStorageInterface : WindowBase
{
	#region Fields

	[SerializeField]
	private Button closeButton;
	[SerializeField]
	private Button extendButton;
    [SerializeField]
	private StorageProgressBar progressBar;
	[SerializeField]
	private Text text;
	[SerializeField]
	private GUIList items;

	#endregion

	#region MonoBehaviour
	
	protected override void Awake()
	{
		closeButton.onClick.AddListener(CloseWindow);
		extendButton.onClick.AddListener(ExtendStorageButton);

		base.Awake();
	}
	#endregion

	#region Private

	#region Windows
	void CloseWindow()
		{
			Close(false);
		}
	#endregion

	#region Logic
	void ExtendStorageButton()
	{
		Close(false);
		ExtendStorage();
	}

	/// <summary>
	/// When TryUpgrade fails, PurchaseShortage gets the price, this method as the retry and
	/// ShowBank as the route to the bank.
	/// </summary>
	void ExtendStorage()
	{
		if (Current.Items.TryUpgrade() == false)
			Payment.PurchaseShortage(Current.Items.UpgradePrice(), ExtendStorage, ShowBank, null, "ExtendStorage");
	}

	void ShowBank()
	{
		UIBank.ShowGem("Extend Storage");
	}
	#endregion

	#endregion

	#region Public

	#region Logic
	public static void Show()
	{
		GUIManager.Instance.GetWindow<UIExtendStorageInterface>().Open();
	}

	/// <summary>
	/// The button looks active only when the player holds every required count; an empty price list
	/// leaves it active.
	/// </summary>
	private void CheckTick(IList needs) {
		var enough = true;

		foreach (Mimenia.SDK.Items.Item need in needs)
		{
			var amount = (int) need.Count;
			var have = Current.Items.ItemCount(need.id);
			enough &= amount <= have;
		}

		extendButton.GetComponent<SpriteToggle>().Active = enough;
	}

	private void LoadItems(bool open = false)
	{
		if(open)
			Open();

		progressBar.calcProgress(Current.Items.StorageItemsCount(), Current.Items.Size);
		text.text = Language.Get(locale_key) + " " + Current.Items.NextSize;

		CheckTick(Current.Items.UpgradePrice());

		var j = 0;
		foreach (var item in Current.Items.UpgradePrice())
		{
			var buyItemPrefab = items.getElement(j, true) as BuyItemPrefab;
			// Each entry's callback reruns LoadItems with open set, which opens the window again
			// and refreshes it.
			buyItemPrefab.Init(item, () => LoadItems(true));

			j++;
		}
	}
	#endregion

	#region Windows
	public override void OnOpen()
	{
		LoadItems();
	}
	#endregion

	#endregion

	#region Constants

	private const string locale_key = "increase_space";

	#endregion
}
