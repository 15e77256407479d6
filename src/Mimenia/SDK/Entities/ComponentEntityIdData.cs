/*
 * Stores an entity's id and saves it under "id". Setting a larger id raises maxId in the settings,
 * so ids generated later stay above it.
 */
using Prime31;
using Mimenia.SDK.Tools;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
	public class ComponentEntityIdData : ComponentDataBase<ComponentEntityId, ComponentEntityIdSettings>
	{
		[ReadOnlyInt32("Id")]
		[SerializeField]
		private int m_id;

		public int Id
		{
			get { return m_id; }
			set
			{ 
				m_id = value;

				if (value > Settings.maxId)
				{
					Settings.maxId = m_id;
				}
			}
		}

		public override JsonObject Serialize ()
		{
			var json = base.Serialize() ?? new JsonObject();
			json.Add("id", Id);
			return json;
		}

		public override void Deserialize (JsonObject _data)
		{
			object id;
			// A missing key leaves the current id unchanged.
			_data.TryGetValue("id", out id);
			if (id != null)
			{
				Id = (int)id;
			}
		}
	}
}
