/*
 * Local filter data type for FilterQuest, typed on GeneratorData.
 */
using System;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Quests;
using UnityEngine;
using Object = UnityEngine.Object;

public class FilterQuestLocalData : FilterSerializedLocalData<GeneratorData>
{}
