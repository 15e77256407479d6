using System;
using Mimenia.SDK.GUI;
using UnityEngine.UI;
using UnityEngine;


public class QuestLine : GUIItem
{
	[SerializeField]
	private Image itemImage;
	[SerializeField]
	private Text itemProgress;
	[SerializeField]
	private Text itemDescription;

	[SerializeField]
	private Button infoButton;
	[SerializeField]
	private Image okImage;

	internal void Init(QuestActions.Objective obj)
	{
		itemImage.sprite = obj.Icon;
		itemImage.color = itemImage.sprite == null ? new Color(0,0,0,0) : Color.white;

		itemDescription.text = obj.Text;

		infoButton.onClick.RemoveAllListeners();

		if(obj.IsComplete)
		{
			itemProgress.text = obj.MaxProgress + "/" + obj.MaxProgress;

			okImage.enabled = true;
			infoButton.gameObject.SetActive(false);

		}  else {
			itemProgress.text = obj.Progress + "/" + obj.MaxProgress;

			okImage.enabled = false;
			infoButton.gameObject.SetActive(true);
			infoButton.onClick.AddListener( () => {
				GUIManager.Instance.CloseAllWindows(false);
				obj.Show();
			});
		}
	}
}
