using System;
using Candlelight;
using UnityEngine;

/// <summary>
/// Позволяет включать особый стост префаба, путем вклюачения и отключения мешов
/// </summary>
public class EntityModeSwitcher : MonoBehaviour
{
	#region Variables
	
	/// <summary>
	/// Разные состояния префаба
	/// </summary>
	[SerializeField]
	public ObjectArray[] ModeObjects = new ObjectArray[0];
    
    /// <summary>
    /// Текущий режим
    /// </summary>
    [SerializeField]
    [PropertyBackingField(typeof (EntityModeSwitcher), "Mode")]
    private int mode;

    public int Mode
    {
        get
        {
            return mode;
        }
        set
        {
            var oldMode = mode;
            mode = value;
            if (oldMode != value)
            {
                Refresh();
            }
        }
    }

    #endregion
    
    #region Public methods
    
	/// <summary>
	/// Локальный массив для хранения ссылок на объекты
	/// </summary>
	[Serializable]
	public class ObjectArray
	{
        /// <summary>
        /// Объекты
        /// </summary>
		public GameObject[] Objects = new GameObject[0];

		/// <summary>
		/// Определяем тип - элемент массива типа GameObject
		/// </summary>
		public GameObject this[int _i]
		{
			get { return Objects[_i]; }
			set { Objects[_i] = value; }
		}
	}
	#endregion

	public void Refresh()
	{
		if (Mode >= ModeObjects.Length || Mode < 0)
		{
			Debug.LogWarning("Mode " + Mode + " is not specified.");
			return;
		}

		for (var i = ModeObjects.Length - 1; i >= 0; i--)
		{
			for (var j = ModeObjects[i].Objects.Length - 1; j >= 0; j--)
			{
				var obj = ModeObjects[i][j];
				if (obj != null)
				{
					obj.SetActive(i == Mode);
				}
			}
		}
	}
}
