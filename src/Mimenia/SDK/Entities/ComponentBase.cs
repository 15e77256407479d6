using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// Definition side of an entity component: makes the data of each entity, keeps the default settings
	/// per category and updates the data of its entities as its ComponentUpdate attribute asks.
	/// </summary>
	public abstract class ComponentBase<TSettings, TData> : ScriptableObject, iComponent
		where TSettings : ComponentSettingsBase
		where TData : iComponentData, new()
	{
		[SerializeField]
		private List<TSettings> defaults = new List<TSettings>();

		[NonSerialized]
		private readonly List<iComponentData> subscribed = new List<iComponentData>();
		private UpdateEvent events;
		private float lastSecond;

		public abstract string NameShort();
		public abstract string NameFull();

		public void Subscribe(iComponentData _data)
		{
			if (!subscribed.Contains(_data))
				subscribed.Add(_data);
		}

		public void Unsubscribe(iComponentData _data)
		{
			subscribed.Remove(_data);
		}

		public iComponentData MakeData(EntityBase _entity)
		{
			var data = new TData();
			data.Init(_entity, this);
			return data;
		}

		/// <summary>
		/// Settings used by entries of the category that have none of their own; made on first request.
		/// </summary>
		public ComponentSettingsBase GetDefaults(string _category)
		{
			var settings = defaults.Find(t => t != null && t.GetCategory() == _category);
			if (settings != null)
				return settings;

			settings = CreateInstance<TSettings>();
			settings.name = "def_" + _category + "_" + NameShort();
			settings.Init(this, null, _category);
			defaults.Add(settings);
			return settings;
		}

		public void RemoveSettings(ComponentSettingsBase _settings)
		{
			defaults.Remove(_settings as TSettings);
		}

		public virtual void OnCreate()
		{
		}

		public void Init()
		{
			var update = (ComponentUpdate) Attribute.GetCustomAttribute(GetType(), typeof(ComponentUpdate));
			events = update != null ? update.events : UpdateEvent.Noone;
			lastSecond = Time.time;
		}

		public void Update()
		{
			if ((events & UpdateEvent.PerFrame) != 0)
			{
				foreach (var data in subscribed.ToArray())
					data.UpdateFrame();
			}

			var delta = Time.time - lastSecond;
			if ((events & UpdateEvent.PerSecond) != 0 && delta >= 1f)
			{
				lastSecond = Time.time;
				foreach (var data in subscribed.ToArray())
					data.UpdateSecond(delta);
			}
		}

		public void ForceUpdate()
		{
			foreach (var data in subscribed.ToArray())
			{
				if ((events & UpdateEvent.PerFrame) != 0)
					data.UpdateFrame();
				if ((events & UpdateEvent.PerSecond) != 0)
					data.UpdateSecond(0f);
			}
		}
	}
}
