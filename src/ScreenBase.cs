/*
 * Shows or hides a screen by switching its game object on or off, after calling the base
 * MarkOpened or MarkClosed; IsOpened reads the object's own active flag.
 */
using UnityEngine;                                      // Подключаем UnityEngine

/// <summary>
/// Этот скрипт управляет включением экранов
/// </summary>
public class ScreenBase : GUIElement<ScreenBase> 
{
	public bool IsOpened { get { return gameObject.activeSelf; } } 

	protected virtual void Awake () 
	{
	}

	// Функция открытия экрана
	public virtual void Open ()
	{
		MarkOpened();
		gameObject.SetActive(true);
	}
	
	// Функция закрытия экрана
	public virtual void Close ()
	{
		MarkClosed();
		gameObject.SetActive(false);
	}
}
