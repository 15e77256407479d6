namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// Entity component definition, shared by every entity that has it. ComponentBase implements it.
	/// </summary>
	public interface iComponent
	{
		string NameShort();
		string NameFull();
		void Subscribe(iComponentData _data);
		void Unsubscribe(iComponentData _data);
		iComponentData MakeData(EntityBase _entity);
		ComponentSettingsBase GetDefaults(string _category);
		void RemoveSettings(ComponentSettingsBase _settings);
		void OnCreate();
		void Init();
		void Update();
		void ForceUpdate();
	}
}
