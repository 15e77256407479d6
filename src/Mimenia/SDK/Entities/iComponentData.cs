using Prime31;

namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// State of one component for one entity. ComponentDataBase implements it.
	/// </summary>
	public interface iComponentData
	{
		iComponent GetOwner { get; }
		iComponentSettings GetSettings { get; }
		void Init(EntityBase _entity, iComponent _component);
		void Destroy();
		string NameShort();
		void OnViewEnable(EntityView _viewObject);
		void OnViewDisable();
		void OnStateChanged(byte _stateIndex);
		void UpdateFrame();
		void UpdateSecond(float _delta);
		JsonObject Serialize();
		void Deserialize(JsonObject _data);
	}
}
