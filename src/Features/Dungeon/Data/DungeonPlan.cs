using System.Collections.Generic;
using Features.Dungeon.Components;
using UnityEngine;

namespace Features.Dungeon.Data
{
    /// <summary>
    ///     Output of the pure planning pass: the whole room layout and its connections as plain data,
    ///     without touching Morpeh or spawning anything.
    /// </summary>
    public class DungeonPlan
    {
        public Vector2Int StartGridPosition;
        public Vector3 StartWorldPosition;
        /// <summary>
        /// Left at (0,0) when the plan has a single tile and so no end was chosen.
        /// </summary>
        public Vector2Int EndGridPosition;

        public readonly List<TilePlan> Tiles = new List<TilePlan>();
        public readonly List<BridgePlan> Bridges = new List<BridgePlan>();

        // occupied grid cell -> Tiles index
        public readonly Dictionary<Vector2Int, int> CellToTileIndex = new Dictionary<Vector2Int, int>();
    }

    /// <summary>
    ///     Grid direction helpers (no Morpeh, no Unity objects).
    /// </summary>
    public static class TileGrid
    {
        /// <summary>
        /// The order matters because the planner builds candidate lists in this order and picks
        /// from them by random index. Reordering changes the layout for the same seed.
        /// </summary>
        public static readonly IReadOnlyList<TileConnection> AllDirections = new[]
        {
            TileConnection.North, TileConnection.East, TileConnection.South, TileConnection.West
        };

        /// <summary>
        /// North is +y on the grid, which the planner and the bridge factory map to world +Z.
        /// Unknown values give a zero offset.
        /// </summary>
        public static Vector2Int GetOffset(TileConnection direction)
        {
            switch (direction)
            {
                case TileConnection.North: return new Vector2Int(0, 1);
                case TileConnection.East: return new Vector2Int(1, 0);
                case TileConnection.South: return new Vector2Int(0, -1);
                case TileConnection.West: return new Vector2Int(-1, 0);
                default: return Vector2Int.zero;
            }
        }

        /// <summary>
        /// Values outside the four directions map to themselves.
        /// </summary>
        public static TileConnection Opposite(TileConnection direction)
        {
            switch (direction)
            {
                case TileConnection.North: return TileConnection.South;
                case TileConnection.East: return TileConnection.West;
                case TileConnection.South: return TileConnection.North;
                case TileConnection.West: return TileConnection.East;
                default: return direction;
            }
        }
    }
}
