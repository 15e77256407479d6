using UnityEngine;

/// <summary>
/// Переключение состояний домика зависимости как от разблокировал ли игрок его или нет
/// </summary>
public class EntityModeSwitcherArea : MonoBehaviour
{
	#region Variables
	
	public EntityModeSwitcher Switcher;
	public Area Area;
	
	#endregion

	#region MonoBehaviour methods

	private void OnEnable()
	{
		if (Area != null)
		{
			Area.OnUnlocked += OnUnlock;
		}
	}
	
	private void OnDisable()
	{
		if (Area != null)
		{
			Area.OnUnlocked -= OnUnlock;
		}
	}
	
	#endregion

	#region Getters and Setters
	
	private void OnUnlock(bool _b)
	{
		Switcher.Mode = _b ? 1 : 0;
	}
	
	#endregion
}
