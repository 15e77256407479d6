using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

namespace Mimenia.SDK.Fences
{
	public class FenceTile
	{
		#region Variables
		
		public GraphNode Node { get; set; }
		public Direction Direction { get; set; }
		public GameObject go { get; set; }

		#endregion

		#region Public methods

		public FenceTile() 
		{
		}

		#endregion
	}
	
	/// <summary>
	/// Компонент ограды
	/// </summary>
	[Serializable]
	public class HouseFence
	{
		#region Variables
		
		/// <summary>
		/// На каком домике строить ограду
		/// </summary>
		public ushort HouseId;
		
		/// <summary>
		/// ID забора
		/// </summary>
		public int FenceID;

		/// <summary>
		/// Поля забора
		/// </summary>
		[HideInInspector]
		public List<FenceTile> FenceTiles = new List<FenceTile>();
		
		#endregion
	}
}
