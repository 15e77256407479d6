using Mimenia.SDK.Entities;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;
using Mimenia.SDK.Items;


public class RailwayStation : MonoBehaviour
{
	#region Variables

	/// <summary>
	/// Ссылка на себя
	/// </summary>
	public static RailwayStation Instance;

	public int carriageCount = 4;

	/// <summary>
	/// Для доступа к основным полям
	/// </summary>
	private EntityBase _entityBase { get; set; }

	/// <summary>
	/// Картинка станции
	/// </summary>
	[SerializeField]
	private SpriteRenderer buildingImage;

	/// <summary>
	/// Картинка станции с активным состоянием
	/// </summary>
	[SerializeField]
	private Sprite workImg;

	/// <summary>
	/// Стрелка-подсказка 
	/// </summary>
	[SerializeField]
	private GameObject workArrow;

	/// <summary>
	/// Закрашенные сундуки
	/// </summary>
	[SerializeField]
	private Image[] doneCarriages;

	/// <summary>
	/// Награды за выполнение квеста на поезде 
	/// </summary>
	[SerializeField]
	private GUIList rewards;

    #endregion

	#region Private methods

	/// <summary>
	/// Установка общей картинки станции в активное состояние
	/// </summary>
	private void SetWork()
	{
		buildingImage.sprite = workImg;
	}

	/// <summary>
	/// Метод инициализации
	/// </summary>
	private void Init()
	{
		bool repaired = Player.Current.Quests.TrainIsRepaired;
		workArrow.SetActive(repaired);
		if (!repaired)
		{
			CBQuestManager.OnTrainRepaired += Init;
			return;
		}
		Quests_OnTrainReward();
		Quests_OnTrainTask();
		Player.Current.Quests.OnTrainSend += Quests_OnTrainSend;
		Player.Current.Quests.OnTrainReward += Quests_OnTrainReward;
		Player.Current.Quests.OnTrainTask += Quests_OnTrainTask;
		SetWork();
	}

	/// <summary>
	/// Обновление закрашенных сундуков на станции при выполнении свежих квестов
	/// </summary>
	private void Quests_OnTrainTask()
	{
		OtherQuestTask[] tasks = Player.Current.Quests.TrainQuest.tasks;
		int n = 0;
		foreach (var task in tasks)
		{
			if (task.State == OtherQuestState.done && n < carriageCount)
			{
				doneCarriages[n].enabled = true;
			}
			n++;
		}
	}

	/// <summary>
	/// Обновление награды за квест на станции
	/// </summary>
	private void Quests_OnTrainReward()
	{
		rewards.Clear(0);
		int i = 0;
		foreach (Item item in Player.Current.Quests.ProbableReward(Player.Current.Quests.TrainQuest))
		{
			var element = (ItemPrefab)rewards.getElement(i);
			element.Init(item.id, item.Count.ToString());

			element.transform.localRotation = Quaternion.identity;
			i++;
		}
	}

	/// <summary>
	/// Убирает закраску у мешка после отправления поезда 
	/// </summary>
	private void Quests_OnTrainSend()
	{
		foreach (var doneCarriage in doneCarriages)
		{
			doneCarriage.enabled = false;
		}
	}

	#endregion

	#region MonoBehaviour methods

	private void Awake()
	{
		var entityView = transform.GetComponent<EntityView>();
		if (entityView == null)
		{
			gameObject.SetActive(false);
			return;
		}
		_entityBase = entityView.Entity;

		_entityBase.OnThisEntityVisibility += (_entityView, b) =>
		{
			if (b) Init();
		};
		Instance = this;
	}

	#endregion
}
