using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.IAP;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bank: lists the bundles that sell the shown currency, each with its amount and price, and
/// buys a tapped one through Bank. statisticTag remembers what opened the bank, for the purchase
/// statistics.
/// </summary>
public class UIBank : WindowBase
{
	public static string statisticTag;

	[SerializeField]
	private Button closeButton;
	[SerializeField]
	private GUIList bundleList;

	private int currencyId;

	protected override void Awake()
	{
		base.Awake();
		closeButton.onClick.AddListener(() => Close());
	}

	/// <summary>
	/// Opens the bank on the gem bundles.
	/// </summary>
	public static void ShowGem(string _statisticTag)
	{
		statisticTag = _statisticTag;
		var bank = GUIManager.Instance.GetWindow<UIBank>();
		bank.currencyId = Player.Current.Items.Gems.id;
		if (bank.IsOpened)
			bank.OnOpen();
		else
			bank.Open();
	}

	public override void OnOpen()
	{
		var bundles = BankBundles.list.FindAll(_bundle => _bundle.id == currencyId);
		bundleList.Clear(bundles.Count);
		for (int i = 0; i < bundles.Count; i++)
		{
			var bundle = bundles[i];
			var row = (ItemPrefab)bundleList.getElement(i);
			row.Init(bundle.id, bundle.amount + " - " + bundle.price);
			var button = row.GetComponent<Button>();
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() => Bank.Buy(bundle));
		}
	}
}
