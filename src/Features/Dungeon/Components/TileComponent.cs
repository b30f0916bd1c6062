/*
 * Runtime data for one placed dungeon tile. It holds world and grid position, the grid cells the
 * tile covers, its rotation and shape, its links to neighbouring cells, and start, end and safe
 * flags. TileLink pairs a direction with the neighbour cell in that direction. TileConnection
 * numbers the four directions clockwise, from North as 0 to West as 3.
 */
using System.Collections.Generic;
using Configs;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Dungeon.Components
{
    public struct TileComponent : IComponent
    {
        public Vector3 TilePosition;
        public Vector2Int GridPosition;
        public List<Vector2Int> OccupiedCells;
        
        public float Rotation;
        
        public TileType Type;
        
        public List<TileLink> Links;

        /// <summary>
        /// Nullable, so null means the tile has no forward direction set, which is distinct from
        /// North, the zero value.
        /// </summary>
        public TileConnection? ForwardDirection;
        
        public bool IsStart;
        public bool IsEnd;
        public bool IsSafe;
    }
    
    public struct TileLink
    {
        public TileConnection Direction;
        public Vector2Int NeighborCell;
    }

    public enum TileConnection 
    { 
        North = 0, 
        East = 1, 
        South = 2, 
        West = 3 
    }
}
