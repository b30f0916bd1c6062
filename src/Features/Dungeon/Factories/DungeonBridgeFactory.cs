using System.Collections.Generic;
using Configs;
using Features.Character.Components;
using Features.Dungeon.Components;
using Features.Dungeon.Data;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Dungeon.Factories
{
    /// <summary>
    ///     Builds one Bridge corridor plus the tile-link bookkeeping on both sides.
    /// </summary>
    public class DungeonBridgeFactory
    {
        private readonly DungeonPrefabs _prefabs;

        public DungeonBridgeFactory(DungeonPrefabs prefabs)
        {
            _prefabs = prefabs;
        }

        /// <summary>
        ///     Registers the from/to links and spawns the corridor between their gates,
        ///     rotated in the given direction. step is the distance between connected gates.
        /// </summary>
        public void Spawn(World world, Stash<TransformComponent> transformStash, Stash<TileComponent> tileStash,
            Entity from, Vector2Int fromCell, Entity to, Vector2Int toCell, TileConnection direction, int step)
        {
            // Each call adds one link per side, with mirrored directions. Calling twice for the
            // same pair duplicates them.
            ref TileComponent fromTile = ref tileStash.Get(from);
            ref TileComponent toTile = ref tileStash.Get(to);
            fromTile.Links ??= new List<TileLink>();
            toTile.Links ??= new List<TileLink>();
            fromTile.Links.Add(new TileLink { Direction = direction, NeighborCell = toCell });
            toTile.Links.Add(new TileLink { Direction = TileGrid.Opposite(direction), NeighborCell = fromCell });

            // Links are recorded before this check, so the tile graph stays connected even when no
            // corridor object is spawned.
            GameObject bridgePrefab = _prefabs.Get(TileType.Bridge, true);
            if (!bridgePrefab)
            {
                Debug.LogWarning("Bridge prefab is not set in DungeonPrefabs.");
                return;
            }

            // Both gate ends are at y = 0; the corridor sits midway between them.
            Vector3 fromGate = new Vector3(fromCell.x * step, 0f, fromCell.y * step);
            // With step 10, cells (2,3) and (3,3) give gates at (20,0,30) and (30,0,30), which
            // puts the corridor at (25,0,30).
            Vector3 toGate = new Vector3(toCell.x * step, 0f, toCell.y * step);
            Vector3 pos = (fromGate + toGate) * 0.5f;

            GameObject bridgeObj = Object.Instantiate(bridgePrefab, pos, Quaternion.identity);

            // The corridor runs along Z at rotation 0, so rotate 90 degrees for the X direction.
            if (direction == TileConnection.East || direction == TileConnection.West)
                bridgeObj.transform.rotation = Quaternion.Euler(0f, 90f, 0f);

            // The corridor entity gets only a TransformComponent, with no TileComponent.
            Entity bridgeEntity = world.CreateEntity();
            transformStash.Add(bridgeEntity).Transform = bridgeObj.transform;
        }
    }
}
