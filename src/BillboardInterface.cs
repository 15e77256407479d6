using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Renames the city: the field starts with the current name, and OK gives the typed name to the
/// city billboard.
/// </summary>
public class BillboardInterface : WindowBase
{
	[SerializeField]
	private InputField nameField;
	[SerializeField]
	private Button okButton;
	[SerializeField]
	private Button closeButton;

	protected override void Awake()
	{
		base.Awake();
		closeButton.onClick.AddListener(() => Close());
		okButton.onClick.AddListener(() =>
		{
			CityBillboard.Instance.SetCityName(nameField.text);
			Close();
		});
	}

	public override void OnOpen()
	{
		nameField.text = CityBillboard.Instance.CityName;
	}

	public static void Show()
	{
		GUIManager.Instance.GetWindow<BillboardInterface>().Open();
	}
}
