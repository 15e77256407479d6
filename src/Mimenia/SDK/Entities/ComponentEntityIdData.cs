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
			var obj = base.Serialize() ?? new JsonObject();
			obj.Add("id", Id);
			return obj;
		}

		public override void Deserialize (JsonObject _data)
		{
			object id;
			_data.TryGetValue("id", out id);
			if (id != null)
			{
				Id = (int)id;
			}
		}
	}
}
