/*
 * Keeps one fence record per house, made of a fence entity ID and a house ID, and turns each
 * record into prefab tiles placed on the A* grid graph around the house's map object. Deserialize
 * or AddFence fills the fences list. BuildFence picks a ring of nodes around the house, gives each
 * node a facing side, shifts blocked sides, drops leftover corner tiles, then instantiates tiles,
 * gates and trigger colliders. Loaded records have no tiles until the first collider-activation
 * event runs ReBuild once. Camera clicks select a fence for highlighting and confirmed deletion,
 * and OnMobMove schedules gate checks that play open and close animations on gate tiles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Fences;
using Mimenia.SDK.Items;
using Pathfinding;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;
using Prime31;

namespace Mimenia.SDK.Fences
{
	public class HouseFenceBuilder : MonoBehaviour
	{
		/// <summary>
		/// Assigned in Awake, so the last instance to wake replaces any earlier one.
		/// </summary>
		public static HouseFenceBuilder Instance;

		private const string DeleteTag = "delete_fence";

		/// <summary>
		/// AddFence replaces an existing fence with tiles for the same house. Records restored by
		/// Deserialize have empty tile lists until ReBuild runs.
		/// </summary>
		private List<HouseFence> fences = new List<HouseFence>();

		private List<MapObject> SafetyZonesObjects = new List<MapObject>();

		[SerializeField] public BubbleGroup DeleteButton;

		/// <summary>
		/// Set by OnClick or by DeleteFence(ushort) and read by the private DeleteFence, which the
		/// confirmation callback also calls.
		/// </summary>
		private HouseFence SelectedFence;
		/// <summary>
		/// Used by Deserialize only when the saved data has no "fence" array.
		/// </summary>
		public List<HouseFence> InitFences;

		/// <summary>
		/// DragFence moves tiles by the difference between these two house positions. ReBuild
		/// resets currentPosition to zero so the next drag starts over.
		/// </summary>
		private Vector3 prevPosition;
		private Vector3 currentPosition;


		/// <summary>
		/// Reads the fence entity's "coins" value as a short and divides it by 100. For example, 15
		/// gives 0.15. A house without a fence gives 0.
		/// </summary>
		public float GetCoinBonus(ushort houseID)
		{
			var fence = GetFenceByHouseID(houseID);

			if (fence == null)
				return 0;

			var entity = EntityDatabase.instance[fence.FenceID];

			var values = Filter<FilterValuesGlobalData, FilterValuesLocalData>.GetLocals(entity);

			return (values.GetValue<short>("coins", 0)) / 100f;
		}

		private void Awake()
		{
			Instance = this;

			// The key matches the one removed in OnDestroy and the key of the object that
			// Serialize returns and Deserialize reads.
			PlayerData.SerializationSubscribe<JsonObject>("fence", Serialize, Deserialize);
		}


		/// <summary>
		/// Only the current active player's fences respond to collider activation and camera
		/// clicks. Deserialize calls UnSuscribe first, so a handler is not added twice.
		/// </summary>
		private void Suscribe()
		{
			if (Player.Active.IsCurrent())
			{
				MapObject.OnAllCollidersActivated += InitReBuild;
				GameCamera.OnClick += OnClick;
			}
		}

		private void UnSuscribe()
		{
			MapObject.OnAllCollidersActivated -= InitReBuild;
			GameCamera.OnClick -= OnClick;
		}

		private void OnDestroy()
		{
			UnSuscribe();
			PlayerData.SerializationUnsubscribe("fence");
		}

		/// <summary>
		/// A null target clears the selection. Otherwise the clicked object is matched against
		/// every fence's tile objects.
		/// </summary>
		private void OnClick(Transform target)
		{
			if (target == null)
			{
				DeselectFence();
				return;
			}

			var houseFence = GetHouseFenceByTile(target.gameObject);

			if (houseFence != null)
			{
				((DeleteButton.bubbles[0]).GetComponent<BubbleButton>()).onClick += delegate
				{
					// The confirmed callback deletes SelectedFence, which is assigned further down
					// in this same click handler.
					UIConfirmAction.Instance.Open();
					UIConfirmAction.Instance.Init(delegate { DeleteFence(); }, null, DeleteTag);
					DeleteButton.gameObject.SetActive(false);
				};

				// Builds the XZ bounding box of the tile positions. For example, x from 3 to 7 and
				// z from 2 to 5 give centre (5, y, 3.5) and highlight size 5×4, because the +1
				// adds a tile width.
				var minX = float.MaxValue;
				var minZ = float.MaxValue;
				var maxX = float.MinValue;
				var maxZ = float.MinValue;

				foreach (var fenceTile in houseFence.FenceTiles)
				{
					if (fenceTile.go.transform.position.x < minX)
						minX = fenceTile.go.transform.position.x;

					if (fenceTile.go.transform.position.z < minZ)
						minZ = fenceTile.go.transform.position.z;

					if (fenceTile.go.transform.position.x > maxX)
						maxX = fenceTile.go.transform.position.x;

					if (fenceTile.go.transform.position.z > maxZ)
						maxZ = fenceTile.go.transform.position.z;
				}

				// Height comes from the first tile, so this needs the fence to have at least one
				// tile.
				var center = new Vector3((maxX + minX) / 2, houseFence.FenceTiles.First().go.transform.position.y,
					(maxZ + minZ) / 2);
				SelectionHighlight.instance.ShowHighlight(center, new Vector2(maxX - minX + 1, maxZ - minZ + 1));

				SelectedFence = houseFence;

				DeleteButton.transform.position = center + 2 * Vector3.one;
				DeleteButton.gameObject.SetActive(true);
			}
			else if (!UIConfirmAction.Instance.IsOpened)
			{
				// A click outside a fence keeps the selection while the confirmation dialog is
				// open, so a pending delete still has its target.
				Instance.DeselectFence();
			}
		}

		/// <summary>
		/// Takes the first fence whose house matches and returns null if there is none.
		/// </summary>
		public Item GetFencePrice(int houseId)
		{
			int fenceId = -1;

			foreach (var fence in fences)
			{
				if (fence.HouseId == houseId)
				{
					fenceId = fence.FenceID;
					break;
				}
			}

			if (fenceId == -1)
				return null;

			var fenceEntity = EntityDatabase.instance[fenceId];
			return EntityHelper.Price(fenceEntity);
		}

		/// <summary>
		/// Scans every tile of every fence and compares node references. On a match it writes the
		/// owning house ID into houseId. Otherwise houseId is left unchanged.
		/// </summary>
		public bool CheckNodeHasFence(GraphNode node, ref ushort houseId)
		{
			foreach (var fence in fences)
			{
				foreach (var fenceTile in fence.FenceTiles)
				{
					if (fenceTile.Node == node)
					{
						houseId = fence.HouseId;
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Counts the nodes under the object's bounding box that hold a fence tile or belong to a
		/// safety zone of the house ID most recently found. houseId carries over between
		/// iterations. The result is true only for partial cover: with 6 nodes, 2 matches gives
		/// true, while 0 or 6 gives false.
		/// </summary>
		public bool CheckCrossFence(MapObject mo)
        {
            var crossedArea = 0;
            ushort houseId = 0;

            var gridGraph = AstarPath.active.astarData.gridGraph;
            var fenceNodeZone = gridGraph.GetNodesInArea(mo.BoundingBox);

            foreach(var node in fenceNodeZone)
            {
                var mapObject = node.GetMapObjectBySafetyNode();
                if (CheckNodeHasFence(node, ref houseId) || (mapObject != null && mapObject.data.Entity.ID == houseId))
                {
                    crossedArea++;
                }
            }

            return crossedArea == 0 || crossedArea == fenceNodeZone.Count ? false : true;
        }

		public void DeselectFence()
		{
			SelectedFence = null;
			DeleteButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// The first call after a rebuild, when prevPosition is zero, lifts the tiles by 0.64.
		/// Later calls add the house's movement between calls, so a house moving from (5,0,5) to
		/// (6,0,5) shifts every tile by (1,0,0).
		/// </summary>
		public void DragFence(ushort houseId)
		{
			var fence = GetFenceByHouseID(houseId);

			if (fence == null)
				return;

			var house = Player.Current.Entities.GetEntityByID(houseId);
			prevPosition = currentPosition;
			currentPosition = house.ViewObjectPosition;

			foreach (var fenceTile in fence.FenceTiles)
			{
				if (prevPosition == Vector3.zero)
				{
					fenceTile.go.transform.position += new Vector3(0, 0.64f, 0);
				}
				else
				{
					fenceTile.go.transform.position += currentPosition - prevPosition;
				}
			}
		}

		/// <summary>
		/// Runs once: after the first full rebuild it unsubscribes itself, so later collider
		/// activations do not rebuild.
		/// </summary>
		private void InitReBuild()
		{
			ReBuild();
			MapObject.OnAllCollidersActivated -= InitReBuild;
		}

		/// <summary>
		/// The default -1 rebuilds every fence. Any other value rebuilds only that house's fence.
		/// Records whose FenceTiles is null are skipped.
		/// </summary>
		public void ReBuild(int houseId = -1)
		{
			for (var i = 0; i < fences.Count; i++)
			{
				if (houseId != -1 && fences[i].HouseId != houseId)
					continue;

				if (fences[i].FenceTiles != null)
				{
					foreach (var fenceTile in fences[i].FenceTiles)
						Destroy(fenceTile.go);
					fences[i].FenceTiles.Clear();
					var houseFence = fences[i];
					// A list element cannot be passed by ref, so the record is copied to a local
					// and stored back after BuildFence fills it.
					BuildFence(ref houseFence);
					fences[i] = houseFence;
					currentPosition = Vector3.zero;
				}

			}
		}

		/// <summary>
		/// A fence with tiles that already exists for this house is destroyed before the new one is
		/// built and appended.
		/// </summary>
		public void AddFence(EntityData fenceEntity, ushort houseId)
		{
			var houseFence = new HouseFence { FenceID = fenceEntity.id, HouseId = houseId };

			if (FenceExists(houseFence.HouseId))
			{
				DeleteFence(houseId);
			}

			BuildFence(ref houseFence);
			fences.Add(houseFence);
		}

		private HouseFence GetFenceByHouseID(ushort houseID)
		{
			foreach (var fence in fences)
			{
				if (fence.HouseId == houseID)
				{
					return fence;
				}
			}
			return null;
		}

		/// <summary>
		/// Goes through SelectedFence so this path and the confirmation dialog share one delete
		/// routine. If no fence matches, it only hides the highlight.
		/// </summary>
		public void DeleteFence(ushort houseID)
		{
			var fence = GetFenceByHouseID(houseID);
			SelectedFence = fence;
			DeleteFence();
		}

		/// <summary>
		/// The highlight is hidden even when nothing is selected.
		/// </summary>
		private void DeleteFence()
		{
			SelectionHighlight.instance.Hide();
			if (SelectedFence != null)
			{
				foreach (var fenceTile in SelectedFence.FenceTiles)
					Destroy(fenceTile.go);
				fences.Remove(SelectedFence);
			}
		}

		/// <summary>
		/// A fenceId of -1 matches any fence type. A record counts only once it has at least one
		/// built tile.
		/// </summary>
		public bool FenceExists(ushort houseID, int fenceId = -1)
		{
			foreach (var fence in fences)
			{
				if (fence.HouseId == houseID)
					if ((fenceId == -1 || fence.FenceID == fenceId) &&
					    fence.FenceTiles.Count > 0)
						return true;
			}
			return false;
		}

		/// <summary>
		/// Returns without adding tiles if the house entity or its map object is missing. Otherwise
		/// tiles are appended to houseFence.FenceTiles, so callers clear that list beforehand.
		/// </summary>
		private void BuildFence(ref HouseFence houseFence)
		{
			var unitsCount = new Dictionary<Direction, int>
			{
				{Direction.UP, 0},
				{Direction.LEFT, 0},
				{Direction.DOWN, 0},
				{Direction.RIGHT, 0}
			};

			var gridGraph = AstarPath.active.astarData.gridGraph;

			var house = Player.Current.Entities.GetEntityByID(houseFence.HouseId);

			if (house == null)
				return;

			var dataMapObject = house.GetData<ComponentMapObjectData>();
			var mapObject = dataMapObject.mapObject;

			if (mapObject == null)
				return;

			//get entrance node
			var houseSize = mapObject.MapSize;
			// The footprint is rounded to whole nodes before the ring boxes are sized from it.
			var houseWidth = (int) Math.Round(houseSize.x);
			var houseHeight = (int) Math.Round(houseSize.z);

			var mapObjectSettings = house.GetSettings<ComponentMapObjectSettings>();
			var entrance = mapObjectSettings.EntrancePosition;

			// The node under the house position plus the configured entrance offset becomes a gate
			// tile later. First() requires the box to contain a node.
			var entranceNode = gridGraph
				.GetNodesInArea(new Bounds(mapObject.transform.position + entrance, Vector3.one)).First();
			
			var fenceTiles = new List<FenceTile>();
			var shiftingDirections = new Dictionary<Direction, bool>
			{
				{Direction.DOWN, false},
				{Direction.UP, false},
				{Direction.LEFT, false},
				{Direction.RIGHT, false}
			};

			var fenceTileNodes = new List<GraphNode>();

			//select nodes for a fence(border, side  by side are neighbours) in 1 node of nearby house
			foreach (var node in gridGraph.GetNodesInArea(new Bounds(mapObject.transform.position,
				new Vector3(houseWidth + 4, 1, houseHeight + 4))))
			{
				// Keeps nodes inside a box of footprint+4 but outside a box of footprint+2. This
				// leaves a ring about one node thick with one node of gap around the house.
				if (!gridGraph
					.GetNodesInArea(new Bounds(mapObject.transform.position, new Vector3(houseWidth + 2, 1, houseHeight + 2)))
					.Contains(node))
				{
					fenceTileNodes.Add(node);
				}
			}

			//select appropriate directions for a fence
			foreach (var node in fenceTileNodes)
			{
				// A ring node with ring neighbours above or below lies on a vertical side. It
				// faces RIGHT if it is left of the house centre and LEFT if it is right of it.
				// Horizontal sides face UP below the centre and DOWN above it. Corner nodes get
				// two tiles, one for each side.
				if (fenceTileNodes.Contains(node.GetNeighboor(Direction.DOWN)) ||
				    fenceTileNodes.Contains(node.GetNeighboor(Direction.UP)))
				{
					if (node.position.x < mapObject.transform.position.x)
					{
						var fence = new FenceTile {Node = node, Direction = Direction.RIGHT};
						fenceTiles.Add(fence);
					}
				}

				if (fenceTileNodes.Contains(node.GetNeighboor(Direction.DOWN)) ||
				    fenceTileNodes.Contains(node.GetNeighboor(Direction.UP)))
				{
					if (node.position.x > mapObject.transform.position.x)
					{
						var fence = new FenceTile {Node = node, Direction = Direction.LEFT};
						fenceTiles.Add(fence);
					}
				}

				if (fenceTileNodes.Contains(node.GetNeighboor(Direction.LEFT)) ||
				    fenceTileNodes.Contains(node.GetNeighboor(Direction.RIGHT)))
				{
					if (node.position.z < mapObject.transform.position.z)
					{
						var fence = new FenceTile {Node = node, Direction = Direction.UP};
						fenceTiles.Add(fence);
					}
				}

				if (fenceTileNodes.Contains(node.GetNeighboor(Direction.LEFT)) ||
				    fenceTileNodes.Contains(node.GetNeighboor(Direction.RIGHT)))
				{
					if (node.position.z > mapObject.transform.position.z)
					{
						var fence = new FenceTile {Node = node, Direction = Direction.DOWN};
						fenceTiles.Add(fence);
					}
				}
			}

			// First pass: a non-corner tile on an unusable node, or on any safety zone, marks its
			// whole side for shifting.
			foreach (var fence in fenceTiles)
			{
				if (!FenceAvailible(fence.Node, house.ID) || fence.Node.GetMapObjectBySafetyNode() != null)
				{
					if (!IsCornerNode(fence.Node, fenceTileNodes))
						shiftingDirections[fence.Direction] = true;
				}
			}

			// Drops perpendicular tiles that lack a ring neighbour toward a marked side, so ends
			// do not stick out after the shift.
			RemoveCornerNodes(fenceTiles, shiftingDirections, fenceTileNodes);

			// Each tile on a marked side moves one node to its neighbour opposite its facing
			// direction.
			for (var i = 0; i < fenceTiles.Count; i++)
			{
				if (!shiftingDirections[fenceTiles[i].Direction])
				{
					continue;
				}
				switch (fenceTiles[i].Direction)
				{
						case Direction.UP: fenceTiles[i].Node = fenceTiles[i].Node.GetNeighboor(Direction.DOWN);
							break;
						case Direction.LEFT: fenceTiles[i].Node = fenceTiles[i].Node.GetNeighboor(Direction.RIGHT);
							break;
						case Direction.DOWN: fenceTiles[i].Node = fenceTiles[i].Node.GetNeighboor(Direction.UP);
							break;
						case Direction.RIGHT: fenceTiles[i].Node = fenceTiles[i].Node.GetNeighboor(Direction.LEFT);
							break;
				}
			}

			// The node list is rebuilt from the shifted positions so the corner tests below see
			// the new layout.
			fenceTileNodes.Clear();
			foreach (var tile in fenceTiles)
				fenceTileNodes.Add(tile.Node);

			shiftingDirections = new Dictionary<Direction, bool>
			{
				{Direction.DOWN, false},
				{Direction.UP, false},
				{Direction.LEFT, false},
				{Direction.RIGHT, false}
			};

			// Second pass: the house's own safety zone no longer blocks a tile. Only another map
			// object's zone, or an unusable node, marks a side.
			for (int i = 0; i < fenceTiles.Count; i++)
			{
				if (!FenceAvailible(fenceTiles[i].Node, house.ID)
					|| (fenceTiles[i].Node.GetMapObjectBySafetyNode() != null && fenceTiles[i].Node.GetMapObjectBySafetyNode() != mapObject))
				{
					if (!IsCornerNode(fenceTiles[i].Node, fenceTileNodes))
						shiftingDirections[fenceTiles[i].Direction] = true;
				}
			}

			// A blocked corner tile marks its own side when its partner tile on the same node
			// belongs to a side that is not shifting.
			for (int i = 0; i < fenceTiles.Count; i++)
			{
				if (!FenceAvailible(fenceTiles[i].Node, house.ID)
					|| (fenceTiles[i].Node.GetMapObjectBySafetyNode() != null && fenceTiles[i].Node.GetMapObjectBySafetyNode() != mapObject))
				{
					if (IsCornerNode(fenceTiles[i].Node, fenceTileNodes))
					{
						foreach (var fence in fenceTiles)
						{
							if (fence.Node.NodeIndex == fenceTiles[i].Node.NodeIndex && fence != fenceTiles[i])
							{
								if (!shiftingDirections[fence.Direction])
								{
									shiftingDirections[fenceTiles[i].Direction] = true;

								}
							}
						}
					}
				}
			}

			// Runs corner removal again with the second-pass flags.
			RemoveCornerNodes(fenceTiles, shiftingDirections, fenceTileNodes);

			var fenceEntity = EntityDatabase.instance[houseFence.FenceID];
			//build fence using nodes
			for (var i = 0; i < fenceTiles.Count; i++)
			{
				var fenceTile = fenceTiles[i];
				var place = new Vector3();
				var rotation = new Vector3();
				var scale = new Vector3();

				// Sides marked in the second pass move one more node through the grid's
				// neighbourOffsets entry for that direction. The prefab is then offset half a node
				// from the node centre and turned 180° for UP/DOWN or 90° for LEFT/RIGHT.
				// unitsCount counts tiles per side for collider length.
				switch (fenceTile.Direction)
				{
					case Direction.UP:
					{
						if (shiftingDirections[fenceTile.Direction])
							fenceTile.Node = gridGraph.nodes[((GridNode) fenceTile.Node).NodeInGridIndex + gridGraph.neighbourOffsets[2]];
						place = (Vector3) fenceTile.Node.position + new Vector3(0, 0, -0.5f);
						rotation = new Vector3(0, 180, 0);
						unitsCount[fenceTile.Direction]++;
					}
						break;
					case Direction.LEFT:
					{
						if (shiftingDirections[fenceTile.Direction])
							fenceTile.Node = gridGraph.nodes[((GridNode) fenceTile.Node).NodeInGridIndex + gridGraph.neighbourOffsets[3]];
						place = (Vector3) fenceTile.Node.position + new Vector3(0.5f, 0, 0);
						rotation = new Vector3(0, 90, 0);
						unitsCount[fenceTile.Direction]++;
					}
						break;
					case Direction.DOWN:
					{
						if (shiftingDirections[fenceTile.Direction])
							fenceTile.Node = gridGraph.nodes[((GridNode) fenceTile.Node).NodeInGridIndex + gridGraph.neighbourOffsets[0]];
						place = (Vector3) fenceTile.Node.position + new Vector3(0, 0, 0.5f);
						rotation = new Vector3(0, 180, 0);
						unitsCount[fenceTile.Direction]++;
					}
						break;
					case Direction.RIGHT:
					{
						if (shiftingDirections[fenceTile.Direction])
							fenceTile.Node = gridGraph.nodes[((GridNode) fenceTile.Node).NodeInGridIndex + gridGraph.neighbourOffsets[1]];
						place = (Vector3) fenceTile.Node.position + new Vector3(-0.5f, 0, 0);
						rotation = new Vector3(0, 90, 0);
						unitsCount[Direction.RIGHT]++;
					}
						break;
				}

				// The offset is added to the prefab's own position. Scale is a zero vector, so the
				// prefab's scale is kept.
				var go = Instantiate(fenceEntity.prefab);
				go.transform.position += place;
				go.transform.localScale += scale;
				go.transform.Rotate(rotation);
				go.transform.SetParent(this.transform);
				fenceTile.go = go;

				// The tile is stored on the by-ref record, so ReBuild and AddFence keep it.
				houseFence.FenceTiles.Add(fenceTile);
				var fenceView = go.GetComponent<FenceView>();
				//if we have a house by this way we leaving gate
				if (fenceTile.Node.NodeIndex == entranceNode.NodeIndex || IsEntrace(fenceTile))
				{
					// Entrance tiles become gates. If SetDoor fails the sprite is hidden, leaving
					// a gap. If it succeeds the Animator is enabled, which OpenGate requires
					// before it animates.
					if (!fenceView.SetDoor())
					{
						var spRenderer = go.GetComponent<SpriteRenderer>();
						spRenderer.enabled = false;
					}
					else
						go.GetComponent<Animator>().enabled = true;
				}
				else
					fenceView.SetFence();
			}

			// Final node positions are used to find the end tile of each side.
			fenceTileNodes.Clear();
			foreach (var tile in fenceTiles)
				fenceTileNodes.Add(tile.Node);


			// j indexes houseFence.FenceTiles in step with fenceTiles, because both were filled in
			// the same order.
			var j = 0;
			foreach (var fenceTile in fenceTiles)
			{
				// One trigger collider is placed per side, on the end tile that has no fence
				// neighbour in the listed direction. It is 0.5 high and 0.1 thick, and its length
				// is the tile width times the side's tile count. For width 1 and 5 UP tiles,
				// size.x is 5 and the centre is 0.5 − 2.5 = −2, so it spans back along the side.
				if (fenceTile.Direction == Direction.RIGHT && !fenceTileNodes.Contains(fenceTile.Node.GetNeighboor(Direction.DOWN))
				    || fenceTile.Direction == Direction.LEFT && !fenceTileNodes.Contains(fenceTile.Node.GetNeighboor(Direction.UP))
				    || fenceTile.Direction == Direction.UP && !fenceTileNodes.Contains(fenceTile.Node.GetNeighboor(Direction.RIGHT))
				    || fenceTile.Direction == Direction.DOWN && !fenceTileNodes.Contains(fenceTile.Node.GetNeighboor(Direction.LEFT)))
				{
					var collider = houseFence.FenceTiles[j].go.AddComponent<BoxCollider>();
					collider.isTrigger = true;
					var size = collider.size.x;
					collider.size = new Vector3(collider.size.x, 0.5f, 0.1f);
					collider.size += new Vector3(collider.size.x * (unitsCount[fenceTile.Direction] - 1), 0, 0);
					if (fenceTile.Direction == Direction.UP)
					{
						collider.center = new Vector3(size / 2 + -collider.size.x / 2, 0, 0);
					}
					if (fenceTile.Direction == Direction.DOWN)
					{
						collider.center = new Vector3(collider.size.x / 2 - size / 2, 0, 0);
					}
					if (fenceTile.Direction == Direction.LEFT)
						collider.center = new Vector3(size / 2 - collider.size.x / 2, 0, 0);
					if (fenceTile.Direction == Direction.RIGHT)
						collider.center = new Vector3(-size / 2 + collider.size.x / 2, 0, 0);
				}
				j++;
			}

		}

		/// <summary>
		/// For each marked side, removes the perpendicular tiles with no node from fenceNodes on
		/// that side of them. For example, a marked UP removes LEFT/RIGHT tiles with no fence node
		/// above. Removal is deferred so the list is not changed while it is being scanned.
		/// fenceNodes itself is not updated.
		/// </summary>
		private void RemoveCornerNodes(List<FenceTile> fenceTiles, Dictionary<Direction, bool> shiftingDirections,
			List<GraphNode> fenceNodes)
		{
			var forRemoving = new List<FenceTile>();

			foreach (var shiftingDir in shiftingDirections)
			{
				if (!shiftingDir.Value)
					continue;

				switch (shiftingDir.Key)
				{
						case Direction.UP:
						{
							for (int i = 0; i < fenceTiles.Count; i++)
							{
								if (fenceTiles[i].Direction == Direction.LEFT || fenceTiles[i].Direction == Direction.RIGHT)
								{
									if (!fenceNodes.Contains(fenceTiles[i].Node.GetNeighboor(Direction.UP)))
									{
										forRemoving.Add(fenceTiles[i]);
									}
								}
							}
						}
					break;
						case Direction.LEFT:
						{
							for (int i = 0; i < fenceTiles.Count; i++)
							{
								if (fenceTiles[i].Direction == Direction.UP || fenceTiles[i].Direction == Direction.DOWN)
								{
									if (!fenceNodes.Contains(fenceTiles[i].Node.GetNeighboor(Direction.LEFT)))
									{
										forRemoving.Add(fenceTiles[i]);
									}
								}
							}
						}
					break;
						case Direction.DOWN:
						{
							for (int i = 0; i < fenceTiles.Count; i++)
							{
								if (fenceTiles[i].Direction == Direction.LEFT || fenceTiles[i].Direction == Direction.RIGHT)
								{
									if (!fenceNodes.Contains(fenceTiles[i].Node.GetNeighboor(Direction.DOWN)))
									{
										forRemoving.Add(fenceTiles[i]);
									}
								}
							}
						}
					break;
						case Direction.RIGHT:
						{
							for (int i = 0; i < fenceTiles.Count; i++)
							{
								if (fenceTiles[i].Direction == Direction.UP || fenceTiles[i].Direction == Direction.DOWN)
								{
									if (!fenceNodes.Contains(fenceTiles[i].Node.GetNeighboor(Direction.RIGHT)))
									{
										forRemoving.Add(fenceTiles[i]);
									}
								}
							}
						}
					break;
					}
				}

				foreach (var tile in forRemoving)
				{
					fenceTiles.Remove(tile);
				}
		}

		/// <summary>
		/// Returns false only when the node has zone neighbours on both sides along one axis. Ends
		/// of straight runs therefore also count as corners.
		/// </summary>
		private bool IsCornerNode(GraphNode node, List<GraphNode> zone)
        {
            if((zone.Contains(node.GetNeighboor(Direction.UP))) && zone.Contains(node.GetNeighboor(Direction.DOWN))
                || zone.Contains(node.GetNeighboor(Direction.LEFT)) &&(zone.Contains(node.GetNeighboor(Direction.RIGHT))))
            {
                return false;
            }

            return true;
        }

		/// <summary>
		/// Rejects null nodes, nodes tagged other than 0 or the road tag, area −1, and locked
		/// areas. It also rejects nodes holding another non-decoration map object.
		/// CheckNodeHasFence overwrites houseId with the found fence's owner, and the last
		/// comparison uses that owner.
		/// </summary>
		private bool FenceAvailible(GraphNode node, ushort houseId)
		{
			if (node == null || (node.Tag != 0u &&
			                     node.Tag != Road.Path.PathTag) || //check for start nodes
			    node.area == -1 || !AreaManager.GetUnlocked(node.area))
			{
				return false;
			}

			if (node.mapObject
			    &&
			    (node.mapObject.data.Entity.ID != houseId
			     && node.mapObject.data.Entity.EntityData.Category != Mimenia.SDK.Entities.EntityCategory.Decoration)
			    || (CheckNodeHasFence(node, ref houseId) && node.mapObject && node.mapObject.data.Entity.ID != houseId))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// A tile is a gate when its node and its neighbour in the facing direction both carry the
		/// road tag.
		/// </summary>
		private bool IsEntrace(FenceTile fence)
		{
			var gridGraph = AstarPath.active.astarData.gridGraph;
			switch (fence.Direction)
			{
				case Direction.DOWN:
					var tempNode = fence.Node.GetNeighboor(Direction.DOWN);
					if (fence.Node.Tag == Road.Path.PathTag &&
						tempNode.Tag == Road.Path.PathTag)
						return true;
					break;
				case Direction.RIGHT:
					tempNode = fence.Node.GetNeighboor(Direction.RIGHT);
					if (fence.Node.Tag == Road.Path.PathTag &&
						tempNode.Tag == Road.Path.PathTag)
						return true;
					break;
				case Direction.UP:
					tempNode = fence.Node.GetNeighboor(Direction.UP);
					if (fence.Node.Tag == Road.Path.PathTag &&
						tempNode.Tag == Road.Path.PathTag)
						return true;
					break;
				case Direction.LEFT:
					tempNode = fence.Node.GetNeighboor(Direction.LEFT);
					if (fence.Node.Tag == Road.Path.PathTag &&
						tempNode.Tag == Road.Path.PathTag)
						return true;
					break;
			}
			return false;
		}

		/// <summary>
		/// After one second, maps both points to nodes. It opens the gate on the current node if
		/// the next node is its neighbour in the gate's facing, then does the reverse test from the
		/// next node back toward the current one. It clears WaitForGateCheck at the end so another
		/// check can be scheduled.
		/// </summary>
		private IEnumerator CheckGate(NavAgent target, Vector3 curPoint, Vector3 nextPoint)
		{
			yield return new WaitForSeconds(1);
			var gridGraph = AstarPath.active.astarData.gridGraph;
			var curNode = gridGraph.GetNodesInArea(new Bounds(curPoint, Vector3.one)).First();
			var nextNode = gridGraph.GetNodesInArea(new Bounds(nextPoint, Vector3.one)).First();
			bool open = false;
			ushort houseId = 0;
			if (CheckNodeHasFence(curNode, ref houseId))
			{
				var house = GetFenceByHouseID(houseId);
				foreach (var tileNode in house.FenceTiles)
				{
					if(tileNode.Node == curNode)
						if (IsEntrace(tileNode))
						{
							switch (tileNode.Direction)
							{
								case Direction.DOWN: open = (curNode.GetNeighboor(Direction.DOWN) == nextNode);
									break;
								case Direction.UP: open = (curNode.GetNeighboor(Direction.UP) == nextNode);
									break;
								case Direction.LEFT: open = (curNode.GetNeighboor(Direction.LEFT) == nextNode);
									break;
								case Direction.RIGHT: open = (curNode.GetNeighboor(Direction.RIGHT) == nextNode);
									break;
							}
							break;
						}
				}
			}
			if (open)
			{
				StartCoroutine(OpenGate(houseId, curNode));
			}
			open = false;

			//second step
			if (CheckNodeHasFence(nextNode, ref houseId))
			{
				var house = GetFenceByHouseID(houseId);
				foreach (var tileNode in house.FenceTiles)
				{
					if (tileNode.Node == nextNode)
						if (IsEntrace(tileNode))
						{

							switch (tileNode.Direction)
							{
								case Direction.DOWN: open = (nextNode.GetNeighboor(Direction.DOWN) == curNode);
									break;
								case Direction.UP: open = (nextNode.GetNeighboor(Direction.UP) == curNode);
									break;
								case Direction.LEFT: open =  (nextNode.GetNeighboor(Direction.LEFT) == curNode);
									break;
								case Direction.RIGHT: open = (nextNode.GetNeighboor(Direction.RIGHT) == curNode);
                                    break;
							}
							break;
						}
				}
			}
			if (open)
			{
				StartCoroutine(OpenGate(houseId, nextNode));
			}
			target.WaitForGateCheck = false;
		}

		/// <summary>
		/// At most one pending check per agent. Calls made while a check is waiting are dropped.
		/// </summary>
		public void OnMobMove(NavAgent target, Vector3 curPoint, Vector3 nextPoint)
		{
			if (!target.WaitForGateCheck)
			{
				StartCoroutine(CheckGate(target, curPoint, nextPoint));
				target.WaitForGateCheck = true;
			}
		}

		/// <summary>
		/// Only gates whose Animator was enabled by SetDoor animate. The gate opens, waits two
		/// seconds, then closes unless the tile has been destroyed in the meantime.
		/// </summary>
		private IEnumerator OpenGate(ushort houseID, GraphNode gateNode)
		{
			var fence = GetFenceByHouseID(houseID);

			GameObject gate = null;

			foreach (var fenceTile in fence.FenceTiles)
			{
				if (fenceTile.Node.NodeIndex == gateNode.NodeIndex)
				{
					gate = fenceTile.go;
					break;
				}
			}

			if (gate != null && gate.GetComponent<Animator>() && gate.GetComponent<Animator>().enabled)
			{
				gate.GetComponent<Animator>().CrossFade("openGate", 0f);
				yield return new WaitForSeconds(2.0f);
				if (gate != null)
					gate.GetComponent<Animator>().CrossFade("closedGate", 0f);
			}
		}


		/// <summary>
		/// Compares GameObject references and returns the first owning fence, or null.
		/// </summary>
		public HouseFence GetHouseFenceByTile(GameObject go)
		{
			foreach (var fence in fences)
				foreach (var fenceTile in fence.FenceTiles)
				{
					if (fenceTile.go == go)
						return fence;
				}
			return null;
		}

		/// <summary>
		/// Saves only the fence entity ID and house ID of each record. Tiles are rebuilt from these
		/// after loading.
		/// </summary>
		public JsonObject Serialize(Player player)
		{
			var fences = new JsonArray(this.fences.Count);
			var i = 0;

			foreach (var fence in this.fences)
			{

			    int fenceId = fence.FenceID;

				var fenceJson = new JsonObject
				{
				    {"eId", fenceId},
					{"houseID", fence.HouseId}
				};

				fences.Add(fenceJson);
				++i;
			}

			return new JsonObject
			{
				{"fence", fences}
			};
		}

		/// <summary>
		/// Destroys every tile object before emptying the list, so no tiles are left in the scene.
		/// </summary>
		private void Clear()
		{
			foreach (var fence in fences)
				foreach (var fenceTile in fence.FenceTiles)
					Destroy(fenceTile.go);
			fences.Clear();
		}

		/// <summary>
		/// Restores records without tiles; InitReBuild builds them when colliders activate. Without
		/// a saved array the InitFences entries are added instead. Re-subscribing lets the current
		/// player's handlers attach exactly once.
		/// </summary>
		public void Deserialize(Player player, JsonObject _data)
		{
			Clear();
			DeleteButton.gameObject.SetActive(false);
			var savedFences = JSONHelper.Get<JsonArray>(_data, "fence");

			if (savedFences != null)
			{
				foreach (JsonObject fenceJson in savedFences)
				{
                    var houseId = JSONHelper.Get<ushort>(fenceJson, "houseID");
                    var fenceEntityId = JSONHelper.Get<int>(fenceJson, "eId");
                   
					var houseFence = new HouseFence
					{
						FenceID = fenceEntityId,
						HouseId = houseId,
					};
					fences.Add(houseFence);
				}
			}
			else
			{
				fences.AddRange(InitFences);
			}

			UnSuscribe();
			Suscribe();
		}
	}

}
