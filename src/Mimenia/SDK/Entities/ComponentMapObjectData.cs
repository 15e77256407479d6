using System;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using Pathfinding;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// Map state of one entity: links it to the MapObject of its view, keeps who wants it clickable and
	/// dispatches taps on it.
	/// </summary>
	[RequireComponent(typeof(MapObject))]
	public class ComponentMapObjectData : ComponentDataBase<ComponentMapObject, ComponentMapObjectSettings>
	{
		private class ClickableRequest
		{
			public object Owner;
			public bool Clickable;
			public int Priority;
		}

		private readonly List<ClickableRequest> requests = new List<ClickableRequest>();
		private Vector3? customMapSize;
		private MapObject.Type? objectType;
		private bool? isDraggable;
		private Func<MapObject, EntityData, GraphNode, bool> isNodeAvailable;

		/// <summary>
		/// Runs on a tap before anything else, with true when the entity belongs to the local player.
		/// A handler that returns true has handled the tap.
		/// </summary>
		public event Func<bool, bool> OnSelectFirst;

		public MapObject mapObject { get; private set; }

		public Vector3 MapSize
		{
			get { return customMapSize ?? Settings.Size; }
		}

		public Vector3 CustomMapSize
		{
			set { customMapSize = value; }
		}

		public MapObject.Type ObjectType
		{
			get { return objectType ?? Settings.ObjectType; }
			set { objectType = value; }
		}

		public bool IsDraggable
		{
			get { return isDraggable ?? true; }
			set
			{
				isDraggable = value;
				if (mapObject != null)
					mapObject.Draggable = value;
			}
		}

		public Func<MapObject, EntityData, GraphNode, bool> IsNodeAvailable
		{
			get { return isNodeAvailable; }
			set
			{
				isNodeAvailable = value;
				if (mapObject != null)
					mapObject.NodeIsAvailable = value;
			}
		}

		/// <summary>
		/// The request with the highest priority decides, the latest one among equals; true without requests.
		/// </summary>
		public bool IsClickable
		{
			get
			{
				ClickableRequest top = null;
				foreach (var request in requests)
				{
					if (top == null || request.Priority >= top.Priority)
						top = request;
				}
				return top == null || top.Clickable;
			}
		}

		public void IsClickableSet(object owner, bool clickable, int priority = 0)
		{
			requests.RemoveAll(t => t.Owner == owner);
			requests.Add(new ClickableRequest { Owner = owner, Clickable = clickable, Priority = priority });
			ApplyClickable();
		}

		public void IsClickableReset(object _owner)
		{
			requests.RemoveAll(t => t.Owner == _owner);
			ApplyClickable();
		}

		private void ApplyClickable()
		{
			if (mapObject != null)
				mapObject.IsClickable = IsClickable;
		}

		public void Pump()
		{
			if (mapObject != null)
				mapObject.Pump();
		}

		public void StartDisney()
		{
			if (mapObject != null)
				mapObject.StartDisney();
		}

		public void StopDisney()
		{
			if (mapObject != null)
				mapObject.StopDisney();
		}

		/// <summary>
		/// A tap on the entity: the OnSelectFirst handlers first; then, for the local player, a ready
		/// producer is collected, or the window of the entity opens (the progress window while a job runs).
		/// </summary>
		public void OnObjectSelect()
		{
			var isSelf = Entity.Player.IsCurrent();
			if (OnSelectFirst != null)
			{
				foreach (Func<bool, bool> handler in OnSelectFirst.GetInvocationList())
				{
					if (handler(isSelf))
						return;
				}
			}
			if (!isSelf)
				return;

			var producer = Entity as EntityProducer;
			if (producer != null && producer.IsReady())
			{
				producer.TryCollect();
				return;
			}

			var window = Settings.GetWindow();
			var jobs = Entity.GetData<ComponentJobQueueData>();
			if (window == null && jobs != null && jobs.GotJob())
				window = typeof(UIProgressInterface);
			if (window == null)
				return;

			var windowObject = GUIManager.Instance.GetWindow(window);
			var feed = windowObject as UIFeedBase;
			if (feed == null)
				windowObject.Open(Entity);
			else if (feed.Open())
				feed.Init(Entity);
		}

		public override void OnViewEnable(EntityView _viewObject)
		{
			base.OnViewEnable(_viewObject);

			mapObject = GetComponent<MapObject>();
			mapObject.data = this;
			if (isDraggable.HasValue)
				mapObject.Draggable = isDraggable.Value;
			mapObject.NodeIsAvailable = isNodeAvailable;
			mapObject.IsClickable = IsClickable;
			mapObject.Init();
		}

		public override void OnViewDisable()
		{
			mapObject = null;
			base.OnViewDisable();
		}
	}
}
