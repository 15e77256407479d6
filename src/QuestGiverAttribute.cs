/*
 * Unity PropertyAttribute that attaches one quest type to the field it marks.
 */
using Mimenia.SDK.Items;
using UnityEngine;

public class QuestGiverAttribute : PropertyAttribute {
	public Mimenia.SDK.Quests.QuestType type;

	public QuestGiverAttribute(Mimenia.SDK.Quests.QuestType type) {
		this.type = type;
	}
}
