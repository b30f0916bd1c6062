/*
 * A tile's planned layout before spawning. It has TileComponent's grid, shape, rotation, direction
 * and flag fields, but no world position or links.
 */
using System.Collections.Generic;
using Configs;
using Features.Dungeon.Components;
using UnityEngine;

namespace Features.Dungeon.Data
{
    public struct TilePlan
    {
        public Vector2Int GridPosition;
        public List<Vector2Int> OccupiedCells; // [0] is GridPosition
        public TileType Type;
        public TileConnection? ForwardDirection;
        public float Rotation;
        public bool IsStart;
        public bool IsEnd;
        public bool IsSafe;
    }
}
