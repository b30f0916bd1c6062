/*
 * Plays the "DungeonTest" scene through Game and compares the built world with a plan made
 * independently from the same seed. Rooms and bridges must appear as prefab clones at grid cells
 * scaled by Step. Doors must be active only where no bridge meets them, and room entities must
 * carry the start, end, safe and unsafe tags. Each room must hold a meme button that spins away
 * and is destroyed when clicked, and the End button must request the main menu. The plan
 * comparison holds only if the scene derives its planner's Random from UnityEngine.Random in the
 * same way as the first test.
 */
using System.Linq;
using Configs;
using Contexts;
using Features.Character.Components;
using Features.Dungeon.Components;
using Features.Dungeon.Services;
using Features.Dungeon.Views;
using Features.Raycast.Data;
using Features.Raycast.Views;
using GlobalTags;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DungeonTests
    {
        private const int Seed = 7;

        /// <summary>
        /// Read from the scene's single GameContext, so this is valid only after Game.Start.
        /// </summary>
        private static WorldSettingsSo Settings => Game.All<GameContext>().Single().worldSettingsSo;

        /// <summary>
        /// World distance between neighbouring cell centres, one tile plus one corridor; cell (2,3)
        /// is centred at (2*Step, 0, 3*Step).
        /// </summary>
        private static int Step => Settings.corridorLength + Settings.tileSize;

        /// <summary>
        /// Each room is found as the parent of its TileMemeMarker.
        /// </summary>
        private static Transform[] Rooms => Game.All<TileMemeMarker>().Select(m => m.transform.parent).ToArray();

        /// <summary>
        /// True when the points are within 0.01 units, since the squared distance is compared with
        /// 1e-4.
        /// </summary>
        private static bool Near(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-4f;

        // Turns the view from the player's eye to the point, lets the camera follow and clicks.
        private static void ClickAt(Vector3 point)
        {
            var eye = Game.Find("PlayerTarget").transform;
            var to = point - eye.position;
            // DeltaAngle wraps the yaw gap to -180..180, and the gap is scaled by 4 into
            // horizontal mouse movement; no vertical movement is sent, so only the heading
            // changes. Mouse runs one frame, and the extra frame lets the camera catch up before
            // the click.
            Game.Mouse(Mathf.DeltaAngle(eye.eulerAngles.y, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg) * 4f, 0f);
            Game.Frames(1);
            Game.Click("left");
        }

        [Fact]
        public void The_planned_rooms_and_bridges_are_built_and_the_player_stands_in_the_start_room()
        {
            // Rebuilds the seed chain: InitState(Seed), then one Range draw seeds the
            // System.Random given to the planner; Game.Start seeds UnityEngine.Random the same way
            // before the scene loads.
            Random.InitState(Seed);
            var random = new System.Random(Random.Range(int.MinValue, int.MaxValue));
            Game.Start("DungeonTest", Seed);
            var plan = new DungeonPlanner(Settings).Plan(random);
            Game.Frames(60);

            // Ensures this seed covers the OneByThree rotation case that is checked below.
            Assert.Contains(plan.Tiles, t => t.Type == TileType.OneByThree);
            Assert.Equal(plan.Tiles.Count, Rooms.Length);
            foreach (var tile in plan.Tiles)
            {
                // The room's centre is the mean of its cells times Step, e.g. cells (1,0), (2,0)
                // and (3,0) give (2*Step, 0, 0).
                var centre = tile.OccupiedCells.Aggregate(Vector3.zero, (sum, c) => sum + new Vector3(c.x, 0f, c.y)) * Step / tile.OccupiedCells.Count;
                // OneByThree rooms are expected to use the ThreeByOne prefab turned a further 90°
                // about y.
                var type = tile.Type == TileType.OneByThree ? TileType.ThreeByOne : tile.Type;
                var prefab = tile.IsStart ? "StartRoom" : tile.IsEnd ? "EndRoom" : type + (tile.IsSafe ? "Safe" : "Unsafe");
                var turn = Quaternion.Euler(0f, tile.Rotation + (tile.Type == TileType.OneByThree ? 90f : 0f), 0f);
                Assert.Single(Rooms, r => r.name == prefab + "(Clone)" && Near(r.position, centre) && Quaternion.Angle(r.rotation, turn) < 0.1f);
            }

            var bridges = Game.All<Transform>().Where(t => t.name == "Bridge(Clone)").ToList();
            // Strictly more bridge clones than planned bridges, so the scene must build some
            // beyond the plan.
            Assert.True(bridges.Count > plan.Bridges.Count);
            foreach (var bridge in plan.Bridges)
            {
                // A bridge sits midway between its two cell centres, e.g. (1,2) to (2,2) gives
                // (1.5*Step, 0, 2*Step).
                var middle = new Vector3(bridge.FromGridPos.x + bridge.ToGridPos.x, 0f, bridge.FromGridPos.y + bridge.ToGridPos.y) * Step * 0.5f;
                // Ends in the same row mean the bridge runs along x and is expected to be turned
                // 90°.
                var alongX = bridge.FromGridPos.y == bridge.ToGridPos.y;
                Assert.Single(bridges, b => Near(b.position, middle) && Quaternion.Angle(b.rotation, Quaternion.Euler(0f, alongX ? 90f : 0f, 0f)) < 0.1f);
            }

            var player = Game.Find("Player(Clone)").transform.position;
            Assert.True(Near(plan.StartWorldPosition, player));
            Assert.Equal("StartRoom(Clone)", Rooms.OrderBy(r => (r.position - player).sqrMagnitude).First().name);
        }

        [Fact]
        public void Doors_close_where_no_bridge_leads_and_rooms_carry_their_tags()
        {
            Game.Start("DungeonTest", Seed);
            var bridges = Game.All<Transform>().Where(t => t.name == "Bridge(Clone)").Select(t => t.position).ToList();
            var doors = Rooms.SelectMany(r => r.GetComponentsInChildren<TileDoorMarker>(true)).ToList();
            // Doors are gathered including inactive ones, and a door must be active exactly when
            // no bridge stands at its position.
            Assert.All(doors, d => Assert.Equal(!bridges.Any(b => Near(b, d.transform.position)), d.gameObject.activeSelf));
            // Each bridge lines up with two doors, one in each room it joins.
            Assert.All(bridges, b => Assert.Equal(2, doors.Count(d => Near(b, d.transform.position))));

            var start = Assert.Single(Game.With<StartTileTag>());
            var end = Assert.Single(Game.With<EndTileTag>());
            Assert.Equal("StartRoom(Clone)", Game.Get<TransformComponent>(start).Transform.name);
            Assert.Equal("EndRoom(Clone)", Game.Get<TransformComponent>(end).Transform.name);
            foreach (var room in Game.With<TileComponent>())
            {
                // Each tile entity has exactly one of the two safety tags, and it matches
                // TileComponent.IsSafe.
                var safe = Game.With<SafeTileTag>().Contains(room);
                Assert.NotEqual(safe, Game.With<UnsafeTileTag>().Contains(room));
                Assert.Equal(Game.Get<TileComponent>(room).IsSafe, safe);
                Assert.True(safe || Game.Get<TransformComponent>(room).Transform.name.EndsWith("Unsafe(Clone)"));
            }
            Assert.True(Game.With<SafeTileTag>().Contains(start) && Game.With<SafeTileTag>().Contains(end));
        }

        [Fact]
        public void Each_room_gets_a_meme_that_a_click_spins_away_and_destroys()
        {
            Game.Start("DungeonTest", Seed);
            var sprites = Game.All<GameContext>().Single().memeDatabase.MemeSprites;
            foreach (var room in Rooms)
            {
                // Exactly one Meme button per room, placed on the room's marker and showing a
                // sprite from the meme database.
                var meme = Assert.Single(room.GetComponentsInChildren<ButtonView>(), b => b.buttonType == ButtonTypes.Meme).transform;
                Assert.True(Near(room.GetComponentInChildren<TileMemeMarker>().transform.position, meme.position));
                Assert.Contains(meme.GetComponent<SpriteRenderer>().sprite, sprites);
            }

            Game.Frames(30);
            var target = Game.Find("StartRoom(Clone)").GetComponentsInChildren<ButtonView>().Single().transform;
            var (from, turn) = (target.position, target.rotation);
            ClickAt(from);
            Game.Frames(30);
            // Thirty frames after the click the meme has risen more than a unit and turned more
            // than 10°.
            Assert.True(target.position.y > from.y + 1f && Quaternion.Angle(target.rotation, turn) > 10f);
            Game.Frames(50);
            // Unity's bool conversion is false for a destroyed object, so this checks the meme is
            // gone 50 frames later.
            Assert.False(target);
        }

        [Fact]
        public void The_End_button_in_the_end_room_requests_the_main_menu()
        {
            Game.Start("DungeonTest", Seed);
            Game.Frames(30);
            var room = Game.Find("EndRoom(Clone)").transform;
            // Puts the player into the end room and gives it a frame to settle before aiming.
            Game.Find("Player(Clone)").transform.position = room.position;
            Game.Frames(1);
            ClickAt(room.GetComponentsInChildren<ButtonView>().Single(b => b.buttonType == ButtonTypes.End).transform.position);
            // The request is seen through the log line the game prints.
            Assert.Contains("-> MainMenuEdited", Game.Log);
        }
    }
}
