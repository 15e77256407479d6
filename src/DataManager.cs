/*
 * Publishes the database assets assigned to this scene object through static properties in Awake,
 * so other code can reach them without a reference to the component. The properties stay null
 * until an instance's Awake runs. Because of ExecuteInEditMode this also happens in the editor. If
 * several instances exist, the last one to wake sets the values.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DataManager : MonoBehaviour
{
	[SerializeField]
	private UnitDatabase _units = null;
	public static UnitDatabase units { get; private set; }
	
	[SerializeField]
	private ItemDatabase _items = null;
	public static ItemDatabase items { get; private set; }
	
	[SerializeField]
	private EntityDatabase _entities = null;
	public static EntityDatabase entities { get; private set; }
	
	[SerializeField]
	private GeneratorDatabase _generators = null;
	public static GeneratorDatabase generators { get; private set; }
	
	[SerializeField]
	private QuestDatabase _quests = null;
	public static QuestDatabase quests { get; private set; }

	[SerializeField]
	private Mimenia.SDK.PlayerExperience _levelData = null;
	public static Mimenia.SDK.PlayerExperience levelData { get; private set; }
	
	private void Awake()
	{
		units = _units;
		items = _items;
		entities = _entities;
		generators = _generators;
		quests = _quests;
		levelData = _levelData;
	}
}
