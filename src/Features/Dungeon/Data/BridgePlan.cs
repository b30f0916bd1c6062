using Features.Dungeon.Components;
using UnityEngine;

namespace Features.Dungeon.Data
{
    /// <summary>
    /// Plans one bridge between two tiles; the cell fields are grid cells, not world positions.
    /// </summary>
    public struct BridgePlan
    {
        public Vector2Int FromGridPos;   // граничная ячейка источника
        public Vector2Int ToGridPos;     // граничная ячейка получателя
        public TileConnection Direction;
    }
}
