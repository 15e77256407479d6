/*
 * Collectable garbage that can't be dragged and plays "Idle_" or "Harvest_" animation states
 * suffixed with its remaining lives. Default-placed garbage is saved only after it is damaged, as
 * its id and lives, while an untouched default saves nothing. Removal raises OnRemoved except when
 * the world is being cleared.
 */
using System;
using Mimenia.SDK.Entities;
using Prime31;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
	public class EntityGarbage : EntityCollectable
	{
		public static event Action<EntityGarbage> OnRemoved;

		protected override void Init ()
		{
			base.Init ();

			this.GetData<ComponentMapObjectData>().IsDraggable = false;
		}

		protected override void OnViewEnable ()
		{
			anims.SwitchToState("Idle_" + Lives);
		}

		public override JsonObject Serialize ()
		{
			if (!IsDefault) { return base.Serialize (); }

			if (Lives == LivesMax) { return null; }

			var jsonObject = new JsonObject();
			jsonObject.Add("eID", ID);
			jsonObject.Add("lv", Lives);

			return jsonObject;
		}

		protected override void CollectLivesChange ()
		{
			anims.SwitchToState("Harvest_" + Lives);

			base.CollectLivesChange ();
		}

		public override void Destroy(bool _isClearing = false, bool _removeViewObject = true)
		{
			if (!_isClearing)
			{
				OnRemoved.Execute(this);
			}

			base.Destroy (_isClearing, _removeViewObject);
		}
	}
}
