using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Pathfinding;
using Prime31;
using UnityEngine;

namespace Mimenia.SDK.Road
{
	/// <summary>
	/// The footpath tool: lays path tiles (node tag 3) where a road piece is dropped, paying per tile, leads a path
	/// from a new building's entrance to the nearest road, and keeps the tiles in the player's save.
	/// </summary>
	public class Path : MonoBehaviour
	{
		public const uint PathTag = 3;

		public static Path Instance;

		/// <summary>
		/// The road piece being laid; it pays for the tiles.
		/// </summary>
		public EntityRoadBuilder RoadBuilder { get; set; }

		/// <summary>
		/// Look of one tile; a bare object when unset.
		/// </summary>
		public GameObject TilePrefab;

		private readonly Dictionary<GraphNode, GameObject> tiles = new Dictionary<GraphNode, GameObject>();
		private readonly List<GraphNode> pending = new List<GraphNode>();

		protected virtual uint TileTag
		{
			get { return PathTag; }
		}

		protected virtual string SaveKey
		{
			get { return "path"; }
		}

		private static GridGraph Graph
		{
			get { return AstarPath.active != null ? AstarPath.active.astarData.gridGraph : null; }
		}

		protected virtual void Awake()
		{
			Instance = this;
			Subscribe();
		}

		protected void Subscribe()
		{
			PlayerData.SerializationSubscribe<JsonArray>(SaveKey, Serialize, Deserialize);
		}

		/// <summary>
		/// Lays tiles on the free nodes under the dropped piece once they are paid for.
		/// </summary>
		public void AddPoint(Vector3 _point)
		{
			GridGraph graph = Graph;
			if (graph == null)
				return;
			Vector3 size = RoadBuilder != null ? RoadBuilder.GetData<ComponentMapObjectData>().MapSize : Vector3.one;
			List<GraphNode> nodes = graph.GetNodesInArea(new Bounds(_point, new Vector3(Mathf.Max(1f, size.x), 1f, Mathf.Max(1f, size.z))));
			nodes.RemoveAll(_n => _n.Tag == TileTag);
			if (nodes.Count == 0)
				return;
			pending.Clear();
			pending.AddRange(nodes);
			if (RoadBuilder == null || RoadBuilder.TakeMoney(nodes.Count, LayPending, CancelChanges))
				LayPending();
		}

		/// <summary>
		/// Forgets the tiles still waiting for payment.
		/// </summary>
		public void CancelChanges()
		{
			pending.Clear();
		}

		private void LayPending()
		{
			foreach (GraphNode node in pending)
				Lay(node);
			pending.Clear();
		}

		/// <summary>
		/// Leads a path from the building's entrance over free nodes to the nearest road or path.
		/// </summary>
		public IEnumerator BuildPathForHouse(List<GraphNode> _houseNodes, Vector3 _entrance)
		{
			yield return null;
			GridGraph graph = Graph;
			GraphNode start = graph != null ? graph.GetNearest(_entrance) : null;
			if (start == null)
				yield break;
			List<GraphNode> way = graph.Search(start, _n => _n.Tag != 0 && !_houseNodes.Contains(_n), _n => _n.mapObject == null || _houseNodes.Contains(_n));
			if (way == null)
				yield break;
			foreach (GraphNode node in way)
				if (node.Tag == 0 && !_houseNodes.Contains(node))
					Lay(node);
		}

		private void Lay(GraphNode _node)
		{
			_node.Tag = TileTag;
			if (tiles.ContainsKey(_node))
				return;
			GameObject tile = TilePrefab != null ? Instantiate(TilePrefab) : new GameObject(SaveKey);
			tile.transform.SetParent(transform, false);
			tile.transform.position = (Vector3)_node.position;
			tiles[_node] = tile;
		}

		private void Clear()
		{
			foreach (KeyValuePair<GraphNode, GameObject> tile in tiles)
			{
				if (tile.Key.Tag == TileTag)
					tile.Key.Tag = 0;
				Destroy(tile.Value);
			}
			tiles.Clear();
			pending.Clear();
		}

		private JsonArray Serialize(Player _player)
		{
			var array = new JsonArray(tiles.Count);
			foreach (GraphNode node in tiles.Keys)
				array.Add(node.NodeIndex);
			return array;
		}

		private void Deserialize(Player _player, JsonArray _data)
		{
			Clear();
			GridGraph graph = Graph;
			if (_data == null || graph == null)
				return;
			foreach (object index in _data)
			{
				int i = Convert.ToInt32(index);
				if (i >= 0 && i < graph.nodes.Length)
					Lay(graph.nodes[i]);
			}
		}
	}
}
