using System;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Entities;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class QuestTests
{
	private readonly ITestOutputHelper output;
	public QuestTests(ITestOutputHelper o) { output = o; }

	[Fact]
	public void Scan()
	{
		foreach (var t in typeof(GameStart).Assembly.GetTypes())
		{
			if (!typeof(ScriptableObject).IsAssignableFrom(t) || t.IsAbstract) continue;
			for (var b = t; b != null && b.Assembly == t.Assembly; b = b.BaseType)
			foreach (var f in b.GetFields(System.Reflection.BindingFlags.DeclaredOnly|System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.NonPublic))
			{
				if (f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
				var ft = f.FieldType;
				if (ft.IsClass && !ft.IsArray && !(ft.IsGenericType) && ft != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.IsDefined(typeof(SerializableAttribute), false))
					output.WriteLine(t.Name + "." + f.Name + " : " + ft.Name);
			}
		}
	}

	[Fact]
	public void Scratch()
	{
		Mimenia.SDK.Quests.QuestManagerBasic.OnGlobalQuestNew += (m, q) => output.WriteLine("NEW lvl " + Player.Current.level + " loaded " + Player.Current.Loaded + " " + q + Environment.StackTrace);
		Game.Start();
		var c = Player.Current.Entities.GetEntities<EntityCitizen>();
		foreach (var e in c)
			output.WriteLine("citizen state " + e.CurrentEntityState + " quest " + e.Quest + " view " + e.ViewObject);
		output.WriteLine("level " + Player.Current.level + " gen " + c[0].Generator + " q2 " + Player.Current.CitizenQuests.GenerateQuest(c[0].Generator) + " active " + Player.Current.CitizenQuests.ActiveQuests.Count);
		output.WriteLine("restr " + GameCamera.GetRestrictions());
		GameCamera.instance.Tap(EngineHost.Find("Players/Player/Entities/Citizen"));
		Game.Run(1f);
		output.WriteLine("mobs open " + GUIManager.Instance.GetWindow<UIMobsInterface>().IsOpened);
	}
}
