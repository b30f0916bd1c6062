/*
 * Plays the "Lobby" scene, optionally with a given saves.json. It checks the spawn point chosen
 * from the saved id, walking and turning with the camera on the player target, jumping and landing
 * with GroundedTag, and the portal's choice of next scene from learningCompleted.
 */
using Features.Camera.Views;
using Features.Saves;
using GlobalTags;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LobbyTests
    {
        private static Transform Player => Game.Find("Player(Clone)").transform;

        [Theory]
        [InlineData("portal", 3f, 6f)]
        [InlineData("nowhere", 0f, 0f)]
        public void The_player_appears_at_the_saved_spawn_point_else_at_default(string spawnId, float x, float z)
        {
            // The doubled braces give literal braces, producing {"nextSpawnId":"portal"}.
            Game.Start("Lobby", saveJson: $"{{\"nextSpawnId\":\"{spawnId}\"}}");
            Game.Frames(1);
            Assert.Equal(new Vector3(x, 0f, z), Player.position);
            // The spawn id is cleared once it has been used.
            Assert.Null(Saves.Data.nextSpawnId);
        }

        [Fact]
        public void W_walks_along_the_view_and_the_mouse_turns_it()
        {
            Game.Start("Lobby");
            Game.Mouse(100f, 0f);
            Game.Hold("w");
            Game.Frames(30);
            var position = Player.position;
            // 100 mouse units turn the heading about 25° from +z, the same 4 units per degree that
            // ClickAt in DungeonTests uses.
            Assert.InRange(Mathf.Atan2(position.x, position.z) * Mathf.Rad2Deg, 24f, 26f);
            Assert.True(position.magnitude > 2f);
            Assert.True(Player.GetComponent<Animator>().GetFloat("Speed") > 5f);
            Assert.Equal(Player.GetComponentInChildren<PlayerTargetView>().transform.position, Game.Find("Camera(Clone)").transform.position);
        }

        [Fact]
        public void Space_jumps_and_gravity_lands_the_player()
        {
            Game.Start("Lobby");
            Game.Frames(2);
            Game.Click("space");
            Game.Frames(10);
            Assert.True(Player.position.y > 1f);
            Assert.Empty(Game.With<GroundedTag>());
            Assert.True(Player.GetComponent<Animator>().GetBool("Jump"));
            Game.Frames(60);
            Assert.Equal(0f, Player.position.y);
            Assert.Single(Game.With<GroundedTag>());
        }

        [Theory]
        [InlineData(false, "Learning")]
        [InlineData(true, "DungeonTest")]
        public void The_portal_requests_the_next_scene_with_its_spawn_id(bool learningCompleted, string scene)
        {
            // ToLower turns "True" into the JSON literal true.
            Game.Start("Lobby", saveJson: $"{{\"learningCompleted\":{learningCompleted.ToString().ToLower()}}}");
            Game.Hold("w");
            // Holding w from the spawn point walks into the portal; the loop waits at most 60
            // frames for the request.
            for (var i = 0; i < 60 && !Game.Log.Contains("Fade -> "); i++) Game.Frames(1);
            Assert.Contains($"Fade -> {scene}", Game.Log);
            Assert.Equal("portal", Saves.Data.nextSpawnId);
        }
    }
}
