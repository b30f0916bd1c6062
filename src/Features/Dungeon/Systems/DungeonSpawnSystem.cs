/*
 * Turns a SpawnDungeonRequest into an instantiated dungeon. OnAwake queues one request with Seed
 * 0, and OnUpdate resolves the seed into a single System.Random. That generator is passed through
 * DungeonPlanner's plan, the extra bridges and the meme decoration. SpawnFromPlan creates one
 * entity per room with TransformComponent and TileComponent and maps every occupied cell to its
 * room. It then has DungeonBridgeFactory connect the rooms through that map. ApplyDoors runs only
 * after all bridges, reading each tile's Links list, and finally a SpawnPlayerRequest is posted at
 * the plan's start.
 */
using System.Collections.Generic;
using Configs;
using Features.Character.Components;
using Features.Dungeon.Components;
using Features.Dungeon.Data;
using Features.Dungeon.Factories;
using Features.Dungeon.Requests;
using Features.Dungeon.Services;
using Features.Dungeon.Views;
using Features.Spawn.Requests;
using GlobalTags;
using Scellecs.Morpeh;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Features.Dungeon.Systems
{
    public class DungeonSpawnSystem : ISystem
    {
        public World World { get; set; }

        private readonly WorldSettingsSo _worldSettingsSo;
        private readonly DungeonPrefabs _dungeonPrefabs;
        private readonly MemeDatabaseSo _memeDatabase;
        private Filter _filter;

        private Stash<SpawnDungeonRequest> _createDungeonStash;
        private Stash<TransformComponent>    _transformStash;
        private Stash<TileComponent>         _tileStash;
        private Stash<SpawnPlayerRequest>     _spawnPlayerStash;

        private DungeonPlanner _planner;
        private DungeonBridgeFactory _bridgeFactory;

        public DungeonSpawnSystem(WorldSettingsSo worldSettingsSo, DungeonPrefabs dungeonPrefabs, MemeDatabaseSo memeDatabase)
        {
            _worldSettingsSo = worldSettingsSo;
            _dungeonPrefabs  = dungeonPrefabs;
            _memeDatabase    = memeDatabase;
        }

        public void OnAwake()
        {
            _filter = World.Filter
                .With<SpawnDungeonRequest>()
                .Build();

            _createDungeonStash = World.GetStash<SpawnDungeonRequest>();
            _tileStash          = World.GetStash<TileComponent>();
            _transformStash     = World.GetStash<TransformComponent>();
            _spawnPlayerStash    = World.GetStash<SpawnPlayerRequest>();

            _planner = new DungeonPlanner(_worldSettingsSo);
            _bridgeFactory = new DungeonBridgeFactory(_dungeonPrefabs);

            // Seed 0 queues a dungeon with no fixed seed, so OnUpdate picks one at random.
            var requestEntity = World.CreateEntity();
            _createDungeonStash.Add(requestEntity).Seed = 0;
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var request = ref _createDungeonStash.Get(entity);
                // A nonzero seed is used as given. For zero, Unity's integer Random.Range excludes
                // its upper bound, so the drawn seed lies in [int.MinValue, int.MaxValue).
                int seed = request.Seed != 0 ? request.Seed : Random.Range(int.MinValue, int.MaxValue);
                var random = new System.Random(seed);

                var plan = _planner.Plan(random);
                SpawnFromPlan(plan, random);

                // Removing the request stops it being handled again. The return means only the
                // first request is processed per frame, and any others wait for later frames.
                _createDungeonStash.Remove(entity);
                return;
            }
        }

        private void SpawnFromPlan(DungeonPlan plan, System.Random random)
        {
            // This is the world distance between neighbouring grid cells. For example,
            // corridorLength 4 and tileSize 10 give 14, so cell (2,1) maps to (28, 0, 14).
            int  tileSpacing      = _worldSettingsSo.corridorLength + _worldSettingsSo.tileSize;
            // Every occupied cell points at its room entity, and the capacity assumes up to four
            // cells per tile. If two tiles list the same cell, the later one wins.
            var occupiedByCell = new Dictionary<Vector2Int, Scellecs.Morpeh.Entity>(plan.Tiles.Count * 4);
            var roomEntities   = new List<Scellecs.Morpeh.Entity>(plan.Tiles.Count);

            foreach (var tilePlan in plan.Tiles)
            {
                var roomEntity = SpawnRoom(tilePlan, tileSpacing, tilePlan.IsSafe, random);
                roomEntities.Add(roomEntity);

                foreach (var cell in tilePlan.OccupiedCells)
                    occupiedByCell[cell] = roomEntity;
            }

            foreach (var bridge in plan.Bridges)
            {
                // The indexer throws when a planned bridge endpoint is not an occupied cell,
                // whereas extra bridges below are simply skipped in that case.
                _bridgeFactory.Spawn(
                    World, _transformStash, _tileStash,
                    occupiedByCell[bridge.FromGridPos],
                    bridge.FromGridPos,
                    occupiedByCell[bridge.ToGridPos],
                    bridge.ToGridPos,
                    bridge.Direction,
                    tileSpacing);
            }

            // Extra links — additional connections between already placed rooms
            var extraBridges = _planner.PlanExtraBridges(plan, random);
            foreach (var bridge in extraBridges)
            {
                // Extra bridges whose endpoints are not both occupied cells are dropped without a
                // warning.
                if (occupiedByCell.TryGetValue(bridge.FromGridPos, out var fromEntity) &&
                    occupiedByCell.TryGetValue(bridge.ToGridPos, out var toEntity))
                {
                    _bridgeFactory.Spawn(
                        World, _transformStash, _tileStash,
                        fromEntity, bridge.FromGridPos,
                        toEntity, bridge.ToGridPos,
                        bridge.Direction,
                        tileSpacing);
                }
            }

            // Door visibility depends on the rooms' links, so this must come after every bridge
            // has been spawned.
            ApplyDoors(roomEntities, tileSpacing);

            Debug.Log($"[DungeonSpawnSystem] Rooms: {plan.Tiles.Count}, " +
                      $"Bridges: {plan.Bridges.Count}, extra: {extraBridges.Count}");

            // Player is positioned above the start position of the plan.
            var playerEntity = World.CreateEntity();
            ref var playerRequest = ref _spawnPlayerStash.Add(playerEntity);
            // The player is placed 1.1 units above the plan's start position, with zero rotation.
            playerRequest.Position = plan.StartWorldPosition + new Vector3(0f, 1.1f, 0f);
            playerRequest.Rotation = new Vector3(0f, 0f, 0f);
        }

        /// <summary>
        /// Chooses a prefab, instantiates it at the centre of its cells, then creates the room
        /// entity. The entity gets its transform, a TileComponent copied from the plan, an optional
        /// meme, and exactly one of the start, end, safe or unsafe tag sets.
        /// </summary>
        private Scellecs.Morpeh.Entity SpawnRoom(TilePlan tilePlan, int step, bool safe, System.Random random)
        {
            // Center of the occupied cells
            Vector3 worldPos = ComputeRoomWorldPosition(tilePlan, step);

            // Start and end rooms use dedicated prefabs; all others go through Get()
            GameObject startPrefab = _dungeonPrefabs.GetStart();
            GameObject endPrefab = _dungeonPrefabs.GetEnd();
            GameObject prefab;
            Quaternion prefabExtraRotation = Quaternion.identity;

            // The start and end prefabs are used only when they exist, since Unity object
            // truthiness is false for null; otherwise these rooms go through the typed lookup.
            if (tilePlan.IsStart && startPrefab)
            {
                prefab = startPrefab;
            }
            else if (tilePlan.IsEnd && endPrefab)
            {
                prefab = endPrefab;
            }
            else
            {
                TileType prefabType = tilePlan.Type;

                // OneByThree has no pre-built prefab — spawn ThreeByOne rotated 90°
                if (prefabType == TileType.OneByThree)
                {
                    prefabType = TileType.ThreeByOne;
                    // Multiplied on the right in the Instantiate call, this 90° turn is applied in
                    // the prefab's own frame, before the tile's planned yaw.
                    prefabExtraRotation = Quaternion.Euler(0f, 90f, 0f);
                }

                prefab = _dungeonPrefabs.Get(prefabType, safe);
            }

            // The fallback always asks for the safe 1x1 prefab and clears the extra rotation meant
            // for the ThreeByOne substitute.
            if (!prefab)
            {
                Debug.LogWarning($"Prefab for {tilePlan.Type} missing, falling back to OneByOne.");
                prefab = _dungeonPrefabs.Get(TileType.OneByOne, safe: true);
                prefabExtraRotation = Quaternion.identity;
            }

            var room = Object.Instantiate(prefab, worldPos, Quaternion.Euler(0, tilePlan.Rotation, 0)*prefabExtraRotation);

            var roomEntity = World.CreateEntity();

            ref var transform = ref _transformStash.Add(roomEntity);
            transform.Transform = room.transform;

            ref var tile = ref _tileStash.Add(roomEntity);
            tile.GridPosition = tilePlan.GridPosition;
            tile.TilePosition = worldPos;
            tile.Rotation     = tilePlan.Rotation;
            // The list is copied, so the tile component does not share its cell list with the
            // plan.
            tile.OccupiedCells = new List<Vector2Int>(tilePlan.OccupiedCells);
            tile.Type          = tilePlan.Type;
            // Links starts empty here. ApplyDoors later reads it to decide which door markers to
            // hide.
            tile.Links         = new List<TileLink>();
            tile.ForwardDirection = tilePlan.ForwardDirection;
            tile.IsStart = tilePlan.IsStart;
            tile.IsEnd   = tilePlan.IsEnd;
            tile.IsSafe        = tilePlan.IsSafe;

            ApplyMeme(room, roomEntity, random);

            // Start and end rooms are tagged safe whatever their IsSafe value. Only the last
            // branch adds UnsafeTileTag, which DungeonEnemySystem's filter requires.
            if (tilePlan.IsStart)
            {
                World.GetStash<StartTileTag>().Add(roomEntity);
                World.GetStash<SafeTileTag>().Add(roomEntity);
                Debug.Log($"[DungeonSpawnSystem] StartTileTag: {tile.TilePosition}");
            } else if (tilePlan.IsEnd)
            {
                World.GetStash<EndTileTag>().Add(roomEntity);
                World.GetStash<SafeTileTag>().Add(roomEntity);
                Debug.Log($"[DungeonSpawnSystem] EndTileTag: {tile.TilePosition}");
            }
            else if (tilePlan.IsSafe)
            {
                World.GetStash<SafeTileTag>().Add(roomEntity);
            }
            else
            {
                World.GetStash<UnsafeTileTag>().Add(roomEntity);
            }

            return roomEntity;
        }

        /// <summary>
        /// Places at most one meme per room. It returns early when the database, its sprites or its
        /// prefab are missing, when the chance roll fails, or when the room has no TileMemeMarker.
        /// </summary>
        private void ApplyMeme(GameObject roomGo, Scellecs.Morpeh.Entity roomEntity, System.Random random)
        {
            if (!_memeDatabase || _memeDatabase.MemeSprites.Length == 0 || !_memeDatabase.MemePrefab) return;
            // NextDouble is in [0, 1), so SpawnChance 0.25 places a meme in roughly a quarter of
            // rooms, and any value of 1 or more always passes.
            if (random.NextDouble() > _memeDatabase.SpawnChance) return;

            // Inactive markers are included, so a marker can be chosen even if its object is
            // disabled.
            var markers = roomGo.GetComponentsInChildren<TileMemeMarker>(includeInactive: true);
            if (markers.Length == 0) return;

            var marker = markers[random.Next(markers.Length)];
            var sprite = _memeDatabase.MemeSprites[random.Next(_memeDatabase.MemeSprites.Length)];

            // Parenting to the room keeps the meme with the room's transform.
            var memeGo = Object.Instantiate(_memeDatabase.MemePrefab,
                marker.transform.position, marker.transform.rotation, roomGo.transform);

            var spriteRenderer = memeGo.GetComponentInChildren<SpriteRenderer>();
            if (spriteRenderer)
                spriteRenderer.sprite = sprite;

            // The added ButtonView is marked as a Meme button type.
            var buttonView = memeGo.AddComponent<Raycast.Views.ButtonView>();
            buttonView.buttonType = Raycast.Data.ButtonTypes.Meme;
        }

        /// <summary>
        /// The room centre is the mean of its occupied cells times the step. For example, cells
        /// (0,0), (1,0), (0,1), (1,1) with step 14 give (7, 0, 7). With no cells it falls back to
        /// GridPosition times step.
        /// </summary>
        private static Vector3 ComputeRoomWorldPosition(TilePlan tilePlan, int step)
        {
            if (tilePlan.OccupiedCells == null || tilePlan.OccupiedCells.Count == 0)
                return new Vector3(tilePlan.GridPosition.x * step, 0f, tilePlan.GridPosition.y * step);

            float sumX = 0f, sumZ = 0f;
            foreach (var cell in tilePlan.OccupiedCells)
            {
                sumX += cell.x;
                sumZ += cell.y;
            }

            float avgX = sumX / tilePlan.OccupiedCells.Count;
            float avgZ = sumZ / tilePlan.OccupiedCells.Count;
            return new Vector3(avgX * step, 0f, avgZ * step);
        }

        // ── Doors ─────────────────────────────────────────────────────────────────
        // For every door marker of a room, finds the closest free outer edge of
        // its occupied cells. The marker stays active only when no link of the
        // room leads to the neighbour cell behind that edge.
        private void ApplyDoors(List<Scellecs.Morpeh.Entity> rooms, int step)
        {
            // Both collections are cleared and refilled for each room rather than reallocated.
            var ownedCells   = new HashSet<Vector2Int>();
            // reused each room to avoid per-room heap allocation
            var freeEdges    = new List<(Vector2Int cell, TileConnection dir, Vector3 pos)>(8);

            foreach (var entity in rooms)
            {
                // Rooms lacking either component are skipped, since both the cells and the marker
                // transforms are needed.
                if (!_tileStash.Has(entity) || !_transformStash.Has(entity))
                    continue;

                ref var tile = ref _tileStash.Get(entity);
                var markers  = _transformStash.Get(entity).Transform
                                   .GetComponentsInChildren<TileDoorMarker>(includeInactive: true);
                if (markers.Length == 0) continue;

                // build ownership set for fast exterior-neighbour lookup
                ownedCells.Clear();
                foreach (var c in tile.OccupiedCells) ownedCells.Add(c);

                // collect every free outer edge across all occupied cells
                freeEdges.Clear();
                foreach (var cell in tile.OccupiedCells)
                    foreach (var dir in TileGrid.AllDirections)
                    {
                        var offset    = TileGrid.GetOffset(dir);
                        var neighbour = cell + offset;
                        if (!ownedCells.Contains(neighbour))
                        {
                            // This is the midpoint of the edge between the cell and its neighbour,
                            // in the same world scale as room centres. For example, cell (1,0)
                            // with a +X offset and step 14 gives (21, 0, 0).
                            var edgePos = new Vector3(
                                (cell.x + offset.x * 0.5f) * step, 0f,
                                (cell.y + offset.y * 0.5f) * step);
                            freeEdges.Add((cell, dir, edgePos));
                        }
                    }

                // for each marker, find the closest free edge and check whether a link uses it
                foreach (var markerComp in markers)
                {
                    var markerPos = markerComp.transform.position;

                    // If the room has no free edges, bestIdx stays -1 and the marker's active
                    // state is left untouched.
                    int            bestIdx  = -1;
                    float   bestDist = float.MaxValue;

                    for (int i = 0; i < freeEdges.Count; i++)
                    {
                        // Squared distance gives the same ordering as true distance. Because the
                        // comparison is strict, the first of equally close edges wins.
                        float dist = (freeEdges[i].pos - markerPos).sqrMagnitude;
                        if (dist < bestDist) { bestDist = dist; bestIdx = i; }
                    }

                    if (bestIdx >= 0)
                    {
                        var (ownerCell, dir, _) = freeEdges[bestIdx];
                        var neighborCell = ownerCell + TileGrid.GetOffset(dir);

                        bool hasLink = false;

                        if (tile.Links != null)
                        {
                            for (int j = 0; j < tile.Links.Count; j++)
                            {
                                // A link counts when its NeighborCell is the cell just beyond the
                                // chosen edge. The owning cell on this side is not compared.
                                if (tile.Links[j].NeighborCell == neighborCell)
                                {
                                    hasLink = true;
                                    break;
                                }
                            }
                        }

                        // The marker is shown where no link crosses its edge and hidden where one
                        // does.
                        markerComp.gameObject.SetActive(!hasLink);
                    }
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
