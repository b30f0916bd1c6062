/*
 * Checks DungeonPlanner output over seeds 1 to 30 against structural rules. Tiles must take
 * distinct in-grid cells whose layout matches their type. There must be one start room and one end
 * room, each a single safe OneByOne cell, and the safe cells among the other tiles are capped by
 * safeTileChance. Every bridge must join adjacent cells of two different tiles, and every tile
 * must be reachable from the start. Other tests check that PlanExtraBridges, run on the same
 * Random right after Plan, avoids the start and end cells and repeats no bridge, and that a seed
 * always rebuilds the same plan.
 */
using System.Collections.Generic;
using System.Linq;
using Configs;
using Features.Dungeon.Data;
using Features.Dungeon.Services;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DungeonPlannerTests
    {
        /// <summary>
        /// Built with CreateInstance, so it holds the asset type's default field values; every test
        /// shares it and reads its limits.
        /// </summary>
        private static readonly WorldSettingsSo Settings = ScriptableObject.CreateInstance<WorldSettingsSo>();

        /// <summary>
        /// A new planner and Random on each call, so two calls with one seed are independent runs
        /// that can be compared.
        /// </summary>
        private static DungeonPlan Plan(int seed) => new DungeonPlanner(Settings).Plan(new System.Random(seed));

        /// <summary>
        /// Cell delta from a to b, e.g. (2,3) to (3,3) gives (1,0); it is compared with
        /// TileGrid.GetOffset of the bridge's direction.
        /// </summary>
        private static Vector2Int Offset(Vector2Int a, Vector2Int b) => new(b.x - a.x, b.y - a.y);

        [Fact]
        public void Plans_cover_the_grid_with_rooms_joined_by_bridges()
        {
            for (var seed = 1; seed <= 30; seed++)
            {
                var plan = Plan(seed);
                var cells = plan.Tiles.SelectMany(t => t.OccupiedCells).ToList();
                // Any cell owned by two tiles would shrink the Distinct count, so this proves the
                // tiles do not overlap.
                Assert.Equal(cells.Count, cells.Distinct().Count());
                Assert.All(cells, c => Assert.True(c.x >= 0 && c.y >= 0 && c.x < Settings.maxGridSize && c.y < Settings.maxGridSize));
                // InRange is inclusive, so the total cell count, not the tile count, must be at
                // least minTileAmount and below maxTileAmount.
                Assert.InRange(cells.Count, Settings.minTileAmount, Settings.maxTileAmount - 1);

                var start = Assert.Single(plan.Tiles, t => t.IsStart);
                var end = Assert.Single(plan.Tiles, t => t.IsEnd);
                foreach (var room in new[] { start, end })
                {
                    Assert.Equal(TileType.OneByOne, room.Type);
                    Assert.Single(room.OccupiedCells);
                    Assert.True(room.IsSafe);
                }

                foreach (var room in plan.Tiles)
                {
                    var a = room.GridPosition;
                    // Expected footprint from the anchor cell, e.g. TwoByTwo at (4,5) covers
                    // (4,5), (5,5), (4,6) and (5,6); ThreeByOne grows along x, OneByThree along y,
                    // and any other type is one cell.
                    var expected = room.Type switch
                    {
                        TileType.TwoByTwo => new[] { a, a + new Vector2Int(1, 0), a + new Vector2Int(0, 1), a + new Vector2Int(1, 1) },
                        TileType.ThreeByOne => new[] { a, a + new Vector2Int(1, 0), a + new Vector2Int(2, 0) },
                        TileType.OneByThree => new[] { a, a + new Vector2Int(0, 1), a + new Vector2Int(0, 2) },
                        _ => new[] { a }
                    };
                    // Both sides are sorted by x then y, so the order of OccupiedCells does not
                    // matter.
                    Assert.Equal(expected.OrderBy(c => c.x).ThenBy(c => c.y), room.OccupiedCells.OrderBy(c => c.x).ThenBy(c => c.y));
                }

                var others = plan.Tiles.Where(t => !t.IsStart && !t.IsEnd).ToList();
                var safeCells = others.Where(t => t.IsSafe).Sum(t => t.OccupiedCells.Count);
                // For example, 20 non-special cells with a chance of 0.3 allow at most
                // RoundToInt(6.0) = 6 safe cells.
                Assert.True(safeCells <= Mathf.RoundToInt(others.Sum(t => t.OccupiedCells.Count) * Settings.safeTileChance));

                // Undirected tile adjacency: each bridge adds both tile indices to each other's
                // list.
                var links = new Dictionary<int, List<int>>();
                foreach (var bridge in plan.Bridges)
                {
                    Assert.Equal(TileGrid.GetOffset(bridge.Direction), Offset(bridge.FromGridPos, bridge.ToGridPos));
                    // The indexer throws if a bridge end lies on a cell that no tile owns.
                    var from = plan.CellToTileIndex[bridge.FromGridPos];
                    var to = plan.CellToTileIndex[bridge.ToGridPos];
                    Assert.NotEqual(from, to);
                    (links.TryGetValue(from, out var f) ? f : links[from] = new List<int>()).Add(to);
                    (links.TryGetValue(to, out var t) ? t : links[to] = new List<int>()).Add(from);
                }

                // Breadth-first search from the start tile's index; a tile with no bridges has no
                // entry and yields an empty list.
                var reached = new HashSet<int> { plan.Tiles.IndexOf(start) };
                var open = new Queue<int>(reached);
                while (open.Count > 0)
                    foreach (var next in links.GetValueOrDefault(open.Dequeue(), new List<int>()))
                        if (reached.Add(next)) open.Enqueue(next);
                // Equal counts mean the bridges connect every tile to the start.
                Assert.Equal(plan.Tiles.Count, reached.Count);
            }
        }

        [Fact]
        public void Extra_bridges_keep_clear_of_start_end_and_existing_bridges()
        {
            for (var seed = 1; seed <= 30; seed++)
            {
                // The same Random feeds Plan and then PlanExtraBridges, so the extra bridges
                // depend on the state that Plan leaves behind.
                var random = new System.Random(seed);
                var planner = new DungeonPlanner(Settings);
                var plan = planner.Plan(random);
                var extra = planner.PlanExtraBridges(plan, random);
                var special = plan.Tiles.Where(t => t.IsStart || t.IsEnd).SelectMany(t => t.OccupiedCells).ToHashSet();
                // The pair list starts with the planned bridges and grows with each checked extra
                // bridge, so extras are tested against each other in both directions.
                var pairs = plan.Bridges.Select(b => (b.FromGridPos, b.ToGridPos)).ToList();

                foreach (var bridge in extra)
                {
                    Assert.Equal(TileGrid.GetOffset(bridge.Direction), Offset(bridge.FromGridPos, bridge.ToGridPos));
                    Assert.DoesNotContain(bridge.FromGridPos, special);
                    Assert.DoesNotContain(bridge.ToGridPos, special);
                    Assert.NotEqual(plan.CellToTileIndex[bridge.FromGridPos], plan.CellToTileIndex[bridge.ToGridPos]);
                    Assert.DoesNotContain((bridge.FromGridPos, bridge.ToGridPos), pairs);
                    Assert.DoesNotContain((bridge.ToGridPos, bridge.FromGridPos), pairs);
                    pairs.Add((bridge.FromGridPos, bridge.ToGridPos));
                }
            }
        }

        [Fact]
        public void The_same_seed_gives_the_same_plan()
        {
            // Serialises tiles and then bridges in list order, so any change of position, type,
            // rotation, flag or bridge end changes the string.
            string Describe(DungeonPlan plan) => string.Join(";", plan.Tiles.Select(t =>
                $"{t.GridPosition}{t.Type}{t.Rotation}{t.IsSafe}{t.IsStart}{t.IsEnd}")) + string.Join(";", plan.Bridges.Select(b => $"{b.FromGridPos}{b.ToGridPos}"));

            Assert.Equal(Describe(Plan(42)), Describe(Plan(42)));
            Assert.NotEqual(Describe(Plan(42)), Describe(Plan(43)));
        }
    }
}
