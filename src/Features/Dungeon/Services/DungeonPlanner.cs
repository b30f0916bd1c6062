/*
 * Builds a DungeonPlan from a System.Random without touching the scene. Plan grows a connected
 * path of cells on a square grid depth-first, recording a bridge for each step, and marks the last
 * new cell as the end. It then merges cells into 2x2, 3x1 and 1x3 rooms or keeps them 1x1, and
 * finally assigns safety and rotations. Random draws follow a fixed order, so reordering any step
 * changes the plan a seed gives. PlanExtraBridges reads the start and end flags that Plan sets, so
 * it expects a finished plan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Configs;
using Features.Dungeon.Components;
using Features.Dungeon.Data;
using UnityEngine;
using Random = System.Random;

namespace Features.Dungeon.Services
{
    // Pure planning pass: decides the layout — 1x1 start, DFS expansion, bridge marking — as data,
    // with zero scene access. Deterministic for a given Random state, so the dungeon
    // is reproducible from a seed alone.
    public class DungeonPlanner
    {
        private readonly WorldSettingsSo _settings;

        public DungeonPlanner(WorldSettingsSo settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// The steps must stay in this order: safety needs the final rooms and the end flag, and
        /// rotations need the final room types.
        /// </summary>
        public DungeonPlan Plan(Random random)
        {
            DungeonPlan plan = new DungeonPlan();
            // The clamp keeps the start draw range non-empty. The size draw has an exclusive upper
            // bound: minTileAmount 5 and maxTileAmount 9 give 5 to 8 tiles, and a min above the
            // max throws.
            int maxGridSize = Mathf.Max(1, _settings.maxGridSize);

            // Random draw order: size first, then a free start position.
            int size = random.Next(_settings.minTileAmount, _settings.maxTileAmount);
            // x is drawn before y, both in [0, maxGridSize), so the start always lies inside the
            // grid that InBounds checks.
            Vector2Int startGridPosition = new Vector2Int(random.Next(0, maxGridSize), random.Next(0, maxGridSize));
            plan.StartGridPosition = startGridPosition;
            // Cells are spaced by one room plus one corridor: with tileSize 10 and corridorLength
            // 4, grid (2, 3) maps to world (28, 0, 42).
            plan.StartWorldPosition = new Vector3(
                startGridPosition.x * (_settings.tileSize + _settings.corridorLength),
                0f,
                startGridPosition.y * (_settings.tileSize + _settings.corridorLength));

            Dictionary<Vector2Int, int> tilesByPos = new Dictionary<Vector2Int, int>();
            Stack<int> openTiles = new Stack<int>();
            // The start is the first tile added, so its index is 0; ExtendFrom relies on this to
            // avoid re-opening it.
            int startIndex = AddTile(plan, tilesByPos, startGridPosition, null);
            openTiles.Push(startIndex);

            // Expand from the most recently created tile (DFS).
            while (openTiles.Count > 0 && plan.Tiles.Count < size)
            {
                // Each pass adds at most one tile, so the loop stops at exactly size tiles, or
                // earlier once every open tile is walled in. A size of 1 or less leaves only the
                // start.
                int tileIndex = openTiles.Pop();
                ExtendFrom(plan, tilesByPos, openTiles, tileIndex, maxGridSize, random);
            }

            // The last-created tile, the tip of the newest DFS branch, becomes the end. With a
            // single tile there is no end, and EndGridPosition keeps its default.
            if (plan.Tiles.Count > 1)
            {
                int endIndex = plan.Tiles.Count - 1;
                if (plan.Tiles[endIndex].GridPosition != plan.StartGridPosition)
                {
                    TilePlan end = plan.Tiles[endIndex];
                    end.IsEnd = true;
                    plan.EndGridPosition = end.GridPosition;
                    plan.Tiles[endIndex] = end;
                }
            }

            // Merging consumes random draws only when enabled, so toggling it shifts every later
            // draw for the same seed.
            if (_settings.enableRoomMerging)
            {
                MergeRooms(plan, random);
            }
            else
            {
                Finalize1X1(plan);
            }

            AssignSafety(plan, random);
            AssignRotations(plan, random);
            return plan;
        }

        /// <summary>
        ///     Marks start/end as safe, then rolls safety for a configured chance share of all cells.
        ///     Safe rooms are picked whole, in a shuffled order, until the cell budget is met. Runs after
        ///     merging, so a safe room covers all of its cells.
        /// </summary>
        private void AssignSafety(DungeonPlan plan, Random random)
        {
            // The start is located by grid position and the end by its flag; either index stays -1
            // when no tile matches.
            int startIndex = -1;
            int endIndex = -1;
            for (int i = 0; i < plan.Tiles.Count; i++)
            {
                if (plan.Tiles[i].GridPosition == plan.StartGridPosition) startIndex = i;
                if (plan.Tiles[i].IsEnd) endIndex = i;
            }

            // Start and end are made safe unconditionally and are left out of both the cell budget
            // and the shuffle.
            if (startIndex >= 0)
            {
                TilePlan start = plan.Tiles[startIndex];
                start.IsStart = true;
                start.IsSafe = true;
                plan.Tiles[startIndex] = start;
            }
            if (endIndex >= 0)
            {
                TilePlan end = plan.Tiles[endIndex];
                end.IsEnd = true;
                end.IsSafe = true;
                plan.Tiles[endIndex] = end;
            }

            int eligibleCells = 0;
            for (int i = 0; i < plan.Tiles.Count; i++)
            {
                if (i != startIndex && i != endIndex) eligibleCells += plan.Tiles[i].OccupiedCells.Count;
            }
            // The budget counts cells, not rooms. With 10 eligible cells and safeTileChance 0.33
            // the target is 3.3, rounded to 3; chances outside 0..1 are clamped first.
            int targetCells = Mathf.RoundToInt(eligibleCells * Mathf.Clamp01(_settings.safeTileChance));

            List<int> order = new List<int>(plan.Tiles.Count);
            for (int i = 0; i < plan.Tiles.Count; i++)
            {
                if (i != startIndex && i != endIndex) order.Add(i);
            }
            // j falls in [0, i], which makes the shuffle uniform; it always costs order.Count - 1
            // draws.
            for (int i = order.Count - 1; i > 0; i--) // Fisher-Yates
            {
                int j = random.Next(i + 1);
                (order[i], order[j]) = (order[j], order[i]);
            }

            // Rooms are filled greedily in shuffled order. With rooms of 4, 1 and 3 cells and a
            // target of 3, the 4-cell room is skipped, the 1-cell room is marked, and the 3-cell
            // room is skipped because 1 + 3 exceeds 3.
            int markedCells = 0;
            foreach (int index in order)
            {
                int cellCount = plan.Tiles[index].OccupiedCells.Count;
                if (markedCells + cellCount > targetCells) continue; // skip, not break: a smaller room may still fit
                TilePlan tile = plan.Tiles[index];
                tile.IsSafe = true;
                plan.Tiles[index] = tile;
                markedCells += cellCount;
            }
        }

        /// <summary>
        ///     Fallback when merging is disabled: every tile stays a 1x1 room.
        /// </summary>
        private static void Finalize1X1(DungeonPlan plan)
        {
            // The lookup is rebuilt from scratch. IsStart is not set here; AssignSafety sets it
            // later.
            plan.CellToTileIndex.Clear();
            for (int i = 0; i < plan.Tiles.Count; i++)
            {
                TilePlan tile = plan.Tiles[i];
                tile.OccupiedCells = new List<Vector2Int> { tile.GridPosition };
                tile.Type = TileType.OneByOne;
                plan.Tiles[i] = tile;
                plan.CellToTileIndex[tile.GridPosition] = i;
            }
        }

        // --- room merging ---

        private void MergeRooms(DungeonPlan plan, Random random)
        {
            int count = plan.Tiles.Count;
            // This maps each pre-merge cell to its original index and is never updated; during
            // merging, occupancy is tracked only through the merged array.
            var cellToTile = new Dictionary<Vector2Int, int>(count);
            for (int i = 0; i < count; i++)
            {
                cellToTile[plan.Tiles[i].GridPosition] = i;
            }

            int startIndex = -1;
            for (int i = 0; i < count; i++)
            {
                if (plan.Tiles[i].GridPosition == plan.StartGridPosition) { startIndex = i; break; }
            }
            int endIndex = -1;
            for (int i = 0; i < count; i++)
            {
                if (plan.Tiles[i].IsEnd) { endIndex = i; break; }
            }

            // Start and end are never merged.
            bool[] merged = new bool[count];
            // Marking start and end as merged up front keeps TryGetFreeIndices from pulling them
            // into a larger room.
            if (startIndex >= 0) merged[startIndex] = true;
            if (endIndex >= 0) merged[endIndex] = true;

            var newTiles = new List<TilePlan>();

            // 2x2 rooms are tried first, then horizontal 3x1, then vertical 1x3, so a tile claimed
            // by an earlier shape is unavailable to later ones.
            for (int i = 0; i < count; i++)
            {
                // Short-circuiting means a draw is consumed only for tiles not yet merged; a tile
                // merges when its draw is at most merge2X2Chance.
                if (merged[i] || random.NextDouble() > _settings.merge2X2Chance) continue;
                Vector2Int a = plan.Tiles[i].GridPosition;
                // The tile is the lower-left anchor; the room also covers the cells one step east,
                // north and north-east.
                Vector2Int[] cells = { a, a + new Vector2Int(1, 0), a + new Vector2Int(0, 1), a + new Vector2Int(1, 1) };
                // A 2x2 room only needs all four cells to exist and be free; it does not require
                // bridges between them.
                if (!TryGetFreeIndices(cells, cellToTile, merged, out int[] indices)) continue;

                AddRoom(newTiles, a, cells, TileType.TwoByTwo, plan.Tiles[i].ForwardDirection);
                foreach (int index in indices) merged[index] = true;
            }

            for (int i = 0; i < count; i++)
            {
                if (merged[i] || random.NextDouble() > _settings.merge3X1Chance) continue;
                Vector2Int a = plan.Tiles[i].GridPosition;
                Vector2Int[] cells = { a, a + new Vector2Int(1, 0), a + new Vector2Int(2, 0) };
                if (!TryGetFreeIndices(cells, cellToTile, merged, out int[] indices)) continue;
                // Straight rooms also need the DFS bridges between consecutive cells, so only a
                // path that ran through all three cells is merged.
                if (!HasBridge(plan, cells[0], cells[1]) || !HasBridge(plan, cells[1], cells[2])) continue;

                AddRoom(newTiles, a, cells, TileType.ThreeByOne, plan.Tiles[i].ForwardDirection);
                foreach (int index in indices) merged[index] = true;
            }

            for (int i = 0; i < count; i++)
            {
                if (merged[i] || random.NextDouble() > _settings.merge3X1Chance) continue;
                Vector2Int a = plan.Tiles[i].GridPosition;
                Vector2Int[] cells = { a, a + new Vector2Int(0, 1), a + new Vector2Int(0, 2) };
                if (!TryGetFreeIndices(cells, cellToTile, merged, out int[] indices)) continue;
                if (!HasBridge(plan, cells[0], cells[1]) || !HasBridge(plan, cells[1], cells[2])) continue;

                AddRoom(newTiles, a, cells, TileType.OneByThree, plan.Tiles[i].ForwardDirection);
                foreach (int index in indices) merged[index] = true;
            }

            // Remaining (unmerged) tiles become individual 1x1 rooms; start and end keep their roles.
            for (int i = 0; i < count; i++)
            {
                // Start and end were marked merged only to protect them, so they are re-added here
                // as 1x1 rooms along with every untouched tile.
                if (merged[i] && i != startIndex && i != endIndex) continue;
                TilePlan tile = plan.Tiles[i];
                tile.OccupiedCells = new List<Vector2Int> { tile.GridPosition };
                tile.Type = TileType.OneByOne;
                tile.IsStart = i == startIndex;
                tile.IsEnd = i == endIndex;
                newTiles.Add(tile);
            }

            // Merged rooms now come first and 1x1 rooms follow in original order, so indices
            // change and the end is no longer last. Later steps find start and end by position or
            // flag instead.
            plan.Tiles.Clear();
            plan.Tiles.AddRange(newTiles);

            plan.CellToTileIndex.Clear();
            for (int i = 0; i < plan.Tiles.Count; i++)
            {
                foreach (Vector2Int cell in plan.Tiles[i].OccupiedCells)
                {
                    plan.CellToTileIndex[cell] = i;
                }
            }

            // Bridges inside merged rooms disappear;
            // bridges between two separate rooms remain.
            var remainingBridges = new List<BridgePlan>();
            // A bridge whose two cells now belong to the same room lies inside it and is dropped;
            // a bridge with an unmapped cell is dropped too.
            foreach (BridgePlan bridge in plan.Bridges)
            {
                if (!plan.CellToTileIndex.TryGetValue(bridge.FromGridPos, out int aIndex)) continue;
                if (!plan.CellToTileIndex.TryGetValue(bridge.ToGridPos, out int bIndex)) continue;
                if (aIndex != bIndex) remainingBridges.Add(bridge);
            }
            plan.Bridges.Clear();
            plan.Bridges.AddRange(remainingBridges);
        }

        /// <summary>
        ///     Random rotation for every room is drawn after the merge pass, so decisions about
        ///     merging never interfere with the rotation sequence.
        /// </summary>
        private static void AssignRotations(DungeonPlan plan, Random random)
        {
            // Rotations are drawn in post-merge order, one draw per room type; Bridge entries get
            // no draw and any other type throws.
            for (int i = 0; i < plan.Tiles.Count; i++)
            {
                TilePlan tile = plan.Tiles[i];
                switch (tile.Type)
                {
                    case TileType.OneByOne:
                    case TileType.TwoByTwo:
                        // square footprints: any quarter turn keeps the occupied bounding box
                        tile.Rotation = random.Next(4) * 90f;
                        break;
                    case TileType.ThreeByOne:
                    case TileType.OneByThree:
                        // elongated footprints: only 180 turns keep the long axis along the world axis
                        tile.Rotation = random.Next(2) * 180f;
                        break;
                    case TileType.Bridge:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                plan.Tiles[i] = tile;
            }
        }

        /// <summary>
        /// A merged room copies the cell array into its own list and inherits the anchor tile's
        /// forward direction; it does not set IsStart, IsEnd or IsSafe.
        /// </summary>
        private static void AddRoom(List<TilePlan> newTiles, Vector2Int anchor, Vector2Int[] cells, TileType type,
            TileConnection? forward)
        {
            newTiles.Add(new TilePlan
            {
                GridPosition = anchor,
                OccupiedCells = new List<Vector2Int>(cells),
                Type = type,
                ForwardDirection = forward
            });
        }

        /// <summary>
        /// Returns false as soon as a cell is outside the plan or already claimed; indices may then
        /// be partly filled and is ignored by callers.
        /// </summary>
        private static bool TryGetFreeIndices(Vector2Int[] cells,
            Dictionary<Vector2Int, int> cellToTile, bool[] merged, out int[] indices)
        {
            indices = new int[cells.Length];
            for (int i = 0; i < cells.Length; i++)
            {
                if (!cellToTile.TryGetValue(cells[i], out int index)) return false;
                if (merged[index]) return false;
                indices[i] = index;
            }
            return true;
        }

        private static bool HasBridge(DungeonPlan plan, Vector2Int a, Vector2Int b)
        {
            foreach (BridgePlan bridge in plan.Bridges)
            {
                if (bridge.FromGridPos == a && bridge.ToGridPos == b) return true;
                if (bridge.FromGridPos == b && bridge.ToGridPos == a) return true;
            }
            return false;
        }

        // --- extra "shortcut" bridges ---

        /// <summary>
        ///     Second, independent pass over a finished plan: every free boundary between two adjacent rooms
        ///     gets one Bridge corridor, with probability bridgeChance. Each adjacent cell pair is described
        ///     in a canonical order.
        /// </summary>
        public List<BridgePlan> PlanExtraBridges(DungeonPlan plan, Random random)
        {
            List<BridgePlan> result = new List<BridgePlan>();

            // Start and end are found by the flags Plan sets, so this must run on a plan that Plan
            // has finished.
            int startIndex = -1;
            int endIndex = -1;
            for (int i = 0; i < plan.Tiles.Count; i++)
            {
                if (plan.Tiles[i].IsStart) startIndex = i;
                if (plan.Tiles[i].IsEnd) endIndex = i;
            }

            HashSet<Vector2Int> occupied = new HashSet<Vector2Int>();
            foreach (Vector2Int cell in plan.Tiles.SelectMany(t => t.OccupiedCells))
                occupied.Add(cell);

            HashSet<(Vector2Int, TileConnection)> existingGates = new HashSet<(Vector2Int, TileConnection)>();
            foreach (BridgePlan bridge in plan.Bridges)
            {
                existingGates.Add((bridge.FromGridPos, bridge.Direction));
                existingGates.Add((bridge.ToGridPos, TileGrid.Opposite(bridge.Direction)));
            }

            float chance = Mathf.Clamp01(_settings.bridgeChance);
            for (int tileIndex = 0; tileIndex < plan.Tiles.Count; tileIndex++)
            {
                // Start and end rooms are skipped here and rejected as neighbours below, so they
                // keep only their planned connections.
                if (tileIndex == startIndex || tileIndex == endIndex) continue;
                foreach (Vector2Int cell in plan.Tiles[tileIndex].OccupiedCells)
                {
                    foreach (TileConnection direction in TileGrid.AllDirections)
                    {
                        Vector2Int otherCell = cell + TileGrid.GetOffset(direction);
                        // The neighbour must be an occupied cell in a different room that is
                        // neither start nor end.
                        if (!occupied.Contains(otherCell)) continue;
                        if (plan.CellToTileIndex.TryGetValue(otherCell, out int otherIndex)
                            && (otherIndex == tileIndex || otherIndex == startIndex || otherIndex == endIndex)) continue;

                        // evaluate each adjacent pair once
                        if (cell.x > otherCell.x || cell.x == otherCell.x && cell.y > otherCell.y) continue;
                        // After the canonical order check, only East and North reach this point,
                        // so each extra bridge runs from the lower cell to the higher one.
                        if (existingGates.Contains((cell, direction))) continue;
                        if (existingGates.Contains((otherCell, TileGrid.Opposite(direction)))) continue;

                        // A draw happens only for pairs that passed every check, so the number of
                        // draws depends on the plan's shape.
                        if (random.NextDouble() > chance) continue;

                        BridgePlan extra = new BridgePlan
                        {
                            FromGridPos = cell,
                            ToGridPos = otherCell,
                            Direction = direction
                        };
                        // Both new gates are recorded at once so no later pair can reuse either
                        // side. The result is returned separately and is not added to
                        // plan.Bridges.
                        result.Add(extra);
                        existingGates.Add((extra.FromGridPos, extra.Direction));
                        existingGates.Add((extra.ToGridPos, TileGrid.Opposite(extra.Direction)));
                    }
                }
            }

            return result;
        }

        // --- room expansion ---

        private static int AddTile(DungeonPlan plan, Dictionary<Vector2Int, int> tilesByPos, Vector2Int pos,
            TileConnection? forward)
        {
            // forward is the direction used to step into this cell, or null for the start; it
            // steers later growth from that tile.
            plan.Tiles.Add(new TilePlan { GridPosition = pos, ForwardDirection = forward });
            int index = plan.Tiles.Count - 1;
            tilesByPos[pos] = index;
            return index;
        }

        /// <summary>
        /// Grows exactly one neighbour from the given tile, records the connecting bridge, and
        /// pushes tiles so the new one is expanded next.
        /// </summary>
        private void ExtendFrom(DungeonPlan plan, Dictionary<Vector2Int, int> tilesByPos,
            Stack<int> openTiles, int tileIndex, int maxGridSize, Random random)
        {
            TilePlan tile = plan.Tiles[tileIndex];
            List<TileConnection> freeDirections = GetFreeDirections(tile.GridPosition, maxGridSize, tilesByPos);
            if (freeDirections.Count == 0) return; // dead end, other open tiles may still grow

            TileConnection chosen;
            // If going straight is possible, one draw decides whether to turn. Otherwise the
            // direction is uniform over the free sides, which also covers the start, since it has
            // no forward direction.
            if (tile.ForwardDirection.HasValue && freeDirections.Contains(tile.ForwardDirection.Value))
            {
                if (random.NextDouble() < _settings.turnChance)
                {
                    // turn: prefer a side direction, fall back to continuing straight
                    List<TileConnection> sideDirections = new List<TileConnection>(freeDirections.Count);
                    // The way back is occupied by the parent tile, so only free perpendicular
                    // directions can remain here.
                    sideDirections.AddRange(freeDirections.Where(d => d != tile.ForwardDirection.Value));
                    chosen = sideDirections.Count > 0
                        ? sideDirections[random.Next(sideDirections.Count)]
                        : tile.ForwardDirection.Value;
                }
                else
                {
                    chosen = tile.ForwardDirection.Value;
                }
            }
            else
            {
                chosen = freeDirections[random.Next(freeDirections.Count)];
            }

            Vector2Int newPos = tile.GridPosition + TileGrid.GetOffset(chosen);
            int newIndex = AddTile(plan, tilesByPos, newPos, chosen);
            plan.Bridges.Add(new BridgePlan
            {
                FromGridPos = tile.GridPosition,
                ToGridPos = newPos,
                Direction = chosen
            });

            // Because the start is never pushed back, it gets exactly one DFS bridge once any tile
            // grows from it.
            if (tileIndex != 0) openTiles.Push(tileIndex); // re-open the current tile (not the start)
            openTiles.Push(newIndex);                      // explore from the new tile first (DFS)
        }

        /// <summary>
        /// A direction is free when its neighbour lies inside the grid and no tile has claimed it
        /// yet.
        /// </summary>
        private static List<TileConnection> GetFreeDirections(Vector2Int pos, int maxGridSize,
            Dictionary<Vector2Int, int> tilesByPos)
        {
            List<TileConnection> result = new List<TileConnection>(4);
            foreach (TileConnection direction in TileGrid.AllDirections)
            {
                Vector2Int neighbour = pos + TileGrid.GetOffset(direction);
                if (InBounds(neighbour, maxGridSize) && !tilesByPos.ContainsKey(neighbour))
                    result.Add(direction);
            }
            return result;
        }

        private static bool InBounds(Vector2Int p, int maxGridSize)
        {
            return p.x >= 0 && p.x < maxGridSize && p.y >= 0 && p.y < maxGridSize;
        }
    }
}
