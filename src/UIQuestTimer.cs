/*
 * Quest countdown label: SetProgress shows the time between a given second value and Clocks.time.
 * Setting Active to false stops its coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;

public class UIQuestTimer : MonoBehaviour
{
    [SerializeField]
    private Text timeText;

    long delta;

    public bool Active
    {
        set
        {
            if (value)
                Init();
            else
                StopAllCoroutines();
        }
    }

    public void Init()
    {
        
    }

    void SetProgress(long _seconds)
    {        
        // For example, 1000 against a clock of 940 shows 60 seconds; a deadline in the past shows
        // its absolute distance.
        delta = _seconds - Clocks.time;
        timeText.text = Clocks.SecToTime(Math.Abs(delta));
    }

    IEnumerator UpdateProgress()
    {
        while (delta > 0)
        {
            yield return new WaitForSeconds(1);         
        }
    }
}
