/*
 * Gives each unsafe room its enemies once. Each frame the filter yields tile entities that carry
 * UnsafeTileTag but no EnemiesSpawnedTag. The system tags each one so it drops out of the filter
 * later. For tiles not flagged IsSafe, it creates one entity per enemy with a SpawnEnemyRequest.
 * The request holds a random point inside an ellipse sized to the room's footprint, plus a random
 * yaw.
 */
using Configs;
using Features.Dungeon.Components;
using Features.Dungeon.Data;
using Features.Spawn.Requests;
using GlobalTags;
using Scellecs.Morpeh;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Features.Dungeon.Systems
{
    public class DungeonEnemySystem : ISystem
    {
        public World World { get; set; }

        private readonly WorldSettingsSo _settings;

        private Filter _filter;

        private Stash<TileComponent>         _tileStash;
        private Stash<EnemiesSpawnedTag>     _spawnedTagStash;
        private Stash<SpawnEnemyRequest>     _enemyRequestStash;

        public DungeonEnemySystem(WorldSettingsSo settings)
        {
            _settings = settings;
        }

        public void OnAwake()
        {
            _filter = World.Filter
                .With<TileComponent>()
                .With<UnsafeTileTag>()
                .Without<EnemiesSpawnedTag>()
                .Build();

            _tileStash         = World.GetStash<TileComponent>();
            _spawnedTagStash   = World.GetStash<EnemiesSpawnedTag>();
            _enemyRequestStash = World.GetStash<SpawnEnemyRequest>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var tile = ref _tileStash.Get(entity);

                // The tag is added before the IsSafe check, so a tile that gets skipped also
                // leaves the filter and is not examined again.
                _spawnedTagStash.Add(entity);

                if (tile.IsSafe)
                    continue;

                // The count scales with room size. For example, 3 occupied cells with
                // enemiesPerCell 2 gives 6 enemies, while a null or empty cell list falls back to
                // a single cell's worth (2).
                int enemyCount = tile.OccupiedCells!=null && tile.OccupiedCells.Count>0
                    ? tile.OccupiedCells.Count * _settings.enemiesPerCell
                    : _settings.enemiesPerCell;

                Vector2 roomFootprint = GetRoomDimensions(tile.Type);
                // The half-extent minus wall padding is clamped to at least 1. For example,
                // footprint 10 with padding 2 gives 3, but padding 6 gives -1, which becomes 1.
                float maxX = Mathf.Max(1f, roomFootprint.x * 0.5f - _settings.enemyWallPadding);
                float maxZ = Mathf.Max(1f, roomFootprint.y * 0.5f - _settings.enemyWallPadding);

                for (int i = 0; i < enemyCount; i++)
                {
                    // Pick a random point within a circle on the XZ plane and apply the elliptic shape of the room.
                    float angle  = Random.Range(0f, Mathf.PI * 2f);
                    float radius = Mathf.Sqrt(Random.value); // uniform distribution within circle
                    // Scaling the unit-circle point by maxX and maxZ stretches it into an ellipse,
                    // so offsets stay within ±maxX and ±maxZ of the tile centre.
                    float offsetX = maxX * radius * Mathf.Cos(angle);
                    float offsetZ = maxZ * radius * Mathf.Sin(angle);

                    Vector3 spawnPos = tile.TilePosition + new Vector3(offsetX, _settings.enemySpawnHeight, offsetZ);

                    var enemyEntity = World.CreateEntity();
                    ref var req = ref _enemyRequestStash.Add(enemyEntity);
                    req.Position = spawnPos;
                    req.Rotation = new Vector3(0f, Random.Range(0f, 360f), 0f);
                }
            }
        }

        /// <summary>
        /// The configured footprint's x is used along world X and its y along world Z; any unlisted
        /// type uses the 1x1 dimensions.
        /// </summary>
        private Vector2 GetRoomDimensions(TileType type)
        {
            switch (type)
            {
                case TileType.OneByOne:    return _settings.room1X1Dimensions;
                case TileType.TwoByTwo:    return _settings.room2X2Dimensions;
                case TileType.ThreeByOne:  return _settings.room3X1Dimensions;
                case TileType.OneByThree:  return _settings.room1X3Dimensions;
                default:                   return _settings.room1X1Dimensions;
            }
        }

        public void Dispose()
        {
        }
    }
}
