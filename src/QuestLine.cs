/*
 * Fills one quest objective row with its icon, description and progress text. A finished objective
 * shows a check mark and full progress. An open one shows an info button that closes every window
 * and then shows the objective.
 */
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

	internal void Init(QuestActions.Objective objective)
	{
		itemImage.sprite = objective.Icon;
		// A missing icon gets a fully transparent colour, so the empty Image draws nothing instead
		// of a white box.
		itemImage.color = itemImage.sprite == null ? new Color(0,0,0,0) : Color.white;

		itemDescription.text = objective.Text;

		// Old listeners are cleared first, so a row that is initialised again keeps only the
		// current objective's handler.
		infoButton.onClick.RemoveAllListeners();

		if(objective.IsComplete)
		{
			itemProgress.text = objective.MaxProgress + "/" + objective.MaxProgress;

			okImage.enabled = true;
			infoButton.gameObject.SetActive(false);

		}  else {
			itemProgress.text = objective.Progress + "/" + objective.MaxProgress;

			okImage.enabled = false;
			infoButton.gameObject.SetActive(true);
			infoButton.onClick.AddListener( () => {
				GUIManager.Instance.CloseAllWindows(false);
				objective.Show();
			});
		}
	}
}
