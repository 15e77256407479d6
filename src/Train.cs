/*
 * Runs the quest train: it moves along Bezier paths with iTween, deals quest tasks or bonus
 * rewards to its carriages, and rebuilds the carriage row to the count the quest manager asks for.
 * SummonTrain brings it in, SendTrain drives it off, and PathDone marks it available only when it
 * stands on the last node of the main path. Starting a path turns off carriage colliders and
 * resets the carriages; arriving turns them back on and raises the return event.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;

public class Train : Vehicle
{
	#region static

	#region Constants

	public const string locale_key = "train";
    private const float DeltaX = 1.45f;
    private const float DeltaY = 0.7f;
    private const float DeltaZ = 1.3f;


	#endregion

	#endregion

	#region Properties

	public override bool unlocked
	{
		get { return Player.Current.Quests.TrainUnlocked; }
	}

	#endregion

	#region MonoBehaviour methods

	private void OnLoad(Player player, bool first)
	{
		ToggleWiggle(false);

		LoadCarriages();

		// While the cooldown runs, the train is placed at the main path's last point. A locked
		// train runs the locked path instead and skips PathDone. Otherwise it starts at the path's
		// first point.
		if (unlocked && cooldown > 0)
		{
			transform.position = path[path.count - 1];
		}
		else if (!unlocked)
		{
			transform.position = pathLocked[0];
			Set(pathLocked.nodes);
			return;
		}
		else
		{
			transform.position = path[0];
		}

		PathDone();
	}

	public override void OnReturn()
	{
		base.OnReturn();
		AudioController.Play(locale_key, transform);
	}

	protected override void Awake()
	{
		base.Awake();
		Player.OnLoaded += OnLoad;
		instance = this;
	}

    #endregion

	#region Variables

	/// <summary>
	/// Ссылка на себя
	/// </summary>
	public static Train instance;

	/// <summary>
	/// Ссылка на аниматор поезда
	/// </summary>
	public Animator myAnimator;

	/// <summary>
	/// Обычная скорость
	/// </summary>
	[SerializeField, Tooltip("Обычная скорость")]
	private float defaultSpeed = 1f;

	/// <summary>
	/// Скорость при возвращении за кристаллы
	/// </summary>
	[SerializeField, Tooltip("Скорость при возвращении за кристаллы")]
	private float speedUpSpeed = 0.5f;

	/// <summary>
	/// Путь движения при отъезде от станции
	/// </summary>
	[SerializeField]
	private BezierPath path2;

	/// <summary>
	/// Путь движения при заказе коневоза
	/// </summary>
	[SerializeField]
	private BezierPath pathSpeedUp;

	/// <summary>
	/// Путь движения поезда при недоступности
	/// </summary>
	[SerializeField]
	private BezierPath pathLocked;

	/// <summary>
	/// Анимация
	/// </summary>
	[SerializeField]
	private GameObject smokeAnim;

	/// <summary>
	/// Вагоны
	/// </summary>
	public Carriage[] Carriages;

	/// <summary>
	/// Вагон-образец для создания остальных вагонов
	/// </summary>
	public Carriage defaultCarriage;

	private long cooldown
	{
		get { return Player.Current.Quests.currentTrainTimer; }
	}

	public void SendTrain(EventHandler onReturn = null)
	{
        if (!available || !unlocked) return;
		// Only one caller's handler is kept: the previous one-shot handler is detached before the
		// new one is attached.
		this.onReturn -= onReturnOnce;
		onReturnOnce = onReturn;
		if (onReturnOnce != null)
		{
			this.onReturn += onReturnOnce;
		}
        speed = defaultSpeed;
		Set(path2.nodes);
	}

	/// <summary>
	/// Метод, вызывающий поезд
	/// </summary>
	public void SummonTrain(EventHandler onReturn = null, bool speedUp = false)
	{
        // Summoning works only while the train is away and unlocked; SendTrain needs the opposite
        // availability.
        if (available || !unlocked) return;
		this.onReturn -= onReturnOnce;
		onReturnOnce = onReturn;
		if (onReturnOnce != null)
		{
			this.onReturn += onReturnOnce;
		}
		iTween.Stop(gameObject);
        smokeAnim.SetActive(false);
        transform.position = speedUp ? pathSpeedUp[0] : path[0];
        speed = speedUp ? speedUpSpeed : defaultSpeed;
        // A sped-up call uses its own path and speedUpSpeed. With the default values, a 10-unit
        // path takes 10 s at speed 1 and 20 s at 0.5, since time is length divided by speed.
        Set(speedUp ? pathSpeedUp.nodes : path.nodes);
	}

	protected override void Set(Transform[] currentPath)
    {
        iTween.Stop(gameObject);
        PathBegin();
        var len = 0f;
        for (var i = 1; i < currentPath.Length; i++)
        {
            len += Vector3.Distance(currentPath[i].position, currentPath[i - 1].position);
        }
        iTween.MoveTo(gameObject, iTween.Hash("path", currentPath, "time", len / speed,
            "looktime", 0.5f, "easetype", "easeInOutSine", "oncomplete", "PathDone"));
    }

    protected override void PathDone()
	{
		myAnimator.CrossFade("Off", 0);
		// Arrival counts only at the main path's last node, so finishing path2 or the locked path
		// leaves the train unavailable.
		available = path.nodes[path.nodes.Length - 1].transform.position == transform.position;
		if (available)
		{
			OnReturn();
			SetCarriegesCollider(true);
		}
		smokeAnim.SetActive(false);
	}

	protected override void PathBegin()
	{
		smokeAnim.SetActive(true);
		myAnimator.CrossFade("On", 0);
		SetCarriegesCollider(false);

		base.PathBegin();
    }

	/// <summary>
	/// Открытие процесса выполнения квеста по клику
	/// </summary>
	public void OnTap()
	{
		if (!Player.Active.IsCurrent()) return;
		GUIManager.Instance.GetWindow<UITrainInterface>().Open();
	}

	protected override void OnDisable()
	{
		// Removes the load subscription made in Awake.
		Player.OnLoaded -= OnLoad;
		base.OnDisable();
	}

	/// <summary>
	/// Включение коллайдера вагонов
	/// </summary>
	/// <param name="enable">Enable.</param>
	private void SetCarriegesCollider(bool enable)
	{
		foreach (Carriage car in Carriages)
		{
			car.MyCollider.enabled = enable;
			// Go(true), sent when colliders turn off, clears each carriage and plays its going
			// animation; Go(false) does nothing.
			car.Go(!enable);
		}
	}

	/// <summary>
	/// Flattens the reward lists in order: [[a, b], [c]] becomes [a, b, c].
	/// </summary>
	private Item[] allRewards(List<Item[]> rewards)
	{
		var all = new List<Item>();
		foreach (var currentRewards in rewards)
		{
			foreach (var currentReward in currentRewards)
			{
				all.Add(currentReward);
			}
		}
		return all.ToArray();
	}

    

	/// <summary>
	/// Инициализация вагонов - необходима ли кому-нибудь ресурс, или есть награда
	/// </summary>
	public void InitCarriages()
	{
		CBQuestManager quests = Player.Current.Quests;
		if (!unlocked)
		{
			foreach (var carriage in Carriages)
			{
				carriage.Clear();
			}
			return;
		}
		int i = 0;
		int count = Carriages.Length;
		// With more bonus lists than carriages, e.g. 5 lists and 3 carriages, all items merge into
		// carriage 0, the bonus list is cleared, and carriages 1 and 2 are emptied. With fewer
		// lists, e.g. 2 lists and 4 carriages, carriages 0 and 1 take one list each and carriages
		// 2 and 3 are emptied. Equal counts give one list to each carriage.
		if (quests.TrainBonus.Count > 0)
		{
			if (count < quests.TrainBonus.Count)
			{
				Carriages[0].HaveReward(allRewards(quests.TrainBonus));
                quests.TrainBonus.Clear();
				i = 1;
				for (; i < count; i++)
				{
					Carriages[i].Clear();
				}
			}
			else if (count > quests.TrainBonus.Count)
			{
				for (; i < quests.TrainBonus.Count; i++)
				{
					Carriages[i].HaveReward(quests.TrainBonus[i]);
				}
				if (i < count)
				{
					for (; i < count; i++)
					{
						Carriages[i].Clear();
					}
				}
			}
			else
			{
				for (; i < quests.TrainBonus.Count; i++)
				{
					Carriages[i].HaveReward(quests.TrainBonus[i]);
				}
			}
		}
		else
		{
			OtherQuestInfo info = quests.TrainQuest;
			// Without bonuses, each carriage takes the next quest task in order. Tasks beyond the
			// carriage count are skipped, and spare carriages are cleared.
			foreach (OtherQuestTask task in info.tasks)
			{
                if (i < count)
				{
                    Carriages[i].NeedItem(task);
					i++;
				}
			}
			if (i < count)
			{
				for (; i < count; i++)
				{
					Carriages[i].Clear();
				}
			}
		}
	}

	#endregion

	#region Private methods

	/// <summary>
	/// Загрузка вагонов поезда
	/// </summary>
	private void LoadCarriages()
	{
		int carCount = Player.Current.Quests.trainCarriageCount;
		// Nothing is rebuilt when the array already holds the wanted count.
		if(Carriages == null || Carriages.Length == carCount) return;

		// Every carriage except the template at index 0 is destroyed before the array is
		// recreated.
		for (int i = 1; i < Carriages.Length; i++)
		{
			Destroy(Carriages[i].gameObject);
		}
		Carriages = new Carriage[carCount];

		Carriages[0] = defaultCarriage;
		defaultCarriage.Index = 0;
		Vector3 localPos = defaultCarriage.transform.localPosition;
		for (int i = 1; i < carCount; i++)
		{
			if (Carriages[i] == null)
			{
				Carriage carriage = Instantiate(defaultCarriage);
				carriage.Index = i;
				carriage.transform.SetParent(defaultCarriage.transform.parent);
				// Each copy is offset cumulatively from the template: with the template at (0, 0,
				// 0), carriage 1 sits at (1.45, 0.7, 1.3) and carriage 2 at (2.9, 1.4, 2.6).
				localPos.x += DeltaX;
				localPos.y += DeltaY;
				localPos.z += DeltaZ;
				carriage.transform.localPosition = localPos;
				carriage.transform.localScale = defaultCarriage.transform.localScale;
				carriage.transform.localRotation = Quaternion.identity;
				Carriages[i] = carriage;
			}
		}
		InitCarriages();
	}

	#endregion
}
