/*
 * Decides what tapping the train does. Open never opens this window and returns false on every
 * path; it shows a message, the railway repair window or the speed-up window instead.
 */
using System;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UITrainInterface : WindowBase
{
	private static Action adb;

    public override bool Open(EntityBase _entity)
    {
        if (!Player.Active.IsCurrent()){ return false;}
		// Checks run in order: task 3 must pass, the train must be repaired (below TrainLevel only
		// the level is shown), the train must not be present, and no arrival timer may be running;
		// only then is the speed-up offer shown.
		if (!Player.Current.Quests.CheckTaskList(3))
		{
			SoaringText.instance.Init(Language.Get("train_sorry"));
			return false;
		}
        if (!Player.Current.Quests.TrainIsRepaired)
        {
          if (Player.Current.level < Player.Current.Quests.TrainLevel)
          {
            SoaringText.instance.Init(Player.Current.Quests.TrainLevel);
            return false;
          }
          UIRepairRailway.Show(Player.Current.Quests.TrainRepairItems, () =>
          {
            Player.Current.Quests.TryRepairTrain(false);
          });
          return false;
        }

        if (Train.instance.available) return false; // train is here

        if (Player.Current.Quests.currentTrainTimer > 0)
        {
          SoaringText.instance.Init(Language.Get("TrainComes"));
          return false;
        }

        UISpeedUpTrain.Show();
        return false;
    }
}
