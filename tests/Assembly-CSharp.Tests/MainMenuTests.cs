/*
 * Exercises the main menu scene through the Game test harness: each test starts "MainMenuEdited",
 * feeds mouse movement and clicks, advances frames, and then checks view angles, the log, the quit
 * flag, the save file or the audio sources. Angles are compared through ToString so that formatted
 * values match instead of exact floats.
 */
using System.IO;
using System.Linq;
using Contexts;
using Features.Audio.Requests;
using Features.Saves;
using Scellecs.Morpeh;
using UnityEngine;
using Xunit;
using AudioType = Configs.AudioType;

namespace Tests
{
    public class MainMenuTests
    {
        [Fact]
        public void The_view_bobs_while_idle_and_turns_within_the_limits()
        {
            Game.Start("MainMenuEdited");
            var target = Game.Find("ViewTarget").transform;
            // Samples the view target's height once per frame for 120 frames while no input is
            // given.
            var heights = Enumerable.Range(0, 120).Select(_ =>
            {
                Game.Frames(1);
                return target.position.y;
            }).ToList();
            // A peak above 1.6 with a lower final sample shows the height moves rather than
            // staying fixed.
            Assert.True(heights.Max() > 1.6f && heights.Last() < heights.Max());

            // Oversized movement in both directions must be clamped to 90 degrees on both axes.
            Game.Mouse(5000f, -5000f);
            Assert.Equal(new Vector3(90f, 90f, 0f).ToString(), target.eulerAngles.ToString());
            // Pitch stops at 0 rather than going below it, while yaw drops from 90 to 60.
            Game.Mouse(-300f, 5000f);
            Assert.Equal(new Vector3(0f, 60f, 0f).ToString(), target.eulerAngles.ToString());
        }

        /// <summary>
        /// The yaw decides which button is under the view: 0 reaches Lobby and 300 reaches
        /// DungeonTest.
        /// </summary>
        [Theory]
        [InlineData(0f, "Lobby")]
        [InlineData(300f, "DungeonTest")]
        public void A_click_on_a_button_requests_its_scene(float yaw, string scene)
        {
            Game.Start("MainMenuEdited");
            Game.Mouse(yaw, 0f);
            Game.Frames(1);
            Game.Click("left");
            // 90 frames give the transition time to write its "-> scene" log entry.
            Game.Frames(90);
            Assert.Contains($"-> {scene}", Game.Log);
        }

        [Fact]
        public void The_start_animation_turns_back_to_the_initial_view()
        {
            Game.Start("MainMenuEdited");
            Game.Mouse(40f, 0f);
            Game.Frames(1);
            Game.Click("left");
            // Forty frames after the click, the view has turned from yaw 40 back to zero.
            Game.Frames(40);
            Assert.Equal(Vector3.zero.ToString(), Game.Find("ViewTarget").transform.eulerAngles.ToString());
        }

        [Fact]
        public void Exit_quits()
        {
            Game.Start("MainMenuEdited");
            Game.Mouse(600f, 0f);
            Game.Frames(1);
            Game.Click("left");
            // No frames are advanced, so the quit request is expected on the click itself.
            Assert.True(EngineLoop.QuitRequested);
        }

        [Fact]
        public void Saves_are_created_when_missing_and_read_when_present()
        {
            Game.Start("MainMenuEdited");
            // Starting without a save writes saves.json with default values.
            Assert.Contains("\"learningCompleted\":false", File.ReadAllText(Path.Combine(Game.DataPath, "saves.json")));

            Game.Start("MainMenuEdited", saveJson: "{\"learningCompleted\":true,\"coin\":7}");
            Assert.True(Saves.Data.learningCompleted);
            Assert.Equal(7, Saves.Data.coin);
        }

        [Fact]
        public void Audio_requests_play_on_the_background_and_pooled_sources()
        {
            Game.Start("MainMenuEdited");
            var audio = Game.All<AudioContext>().Single();
            Assert.True(audio.backgroundSource.isPlaying && audio.backgroundSource.loop);
            Assert.Equal("Background", audio.backgroundSource.clip.name);

            var requests = World.Default.GetStash<Play2DAudioRequest>();
            requests.Add(World.Default.CreateEntity(), new Play2DAudioRequest { Type = AudioType.SpellCast });
            Game.Frames(1);
            // The SpellCast request takes exactly one pooled source.
            var pooled = audio.sources.Single(s => s.isPlaying);
            Game.Frames(60);
            Assert.False(pooled.isPlaying);
            requests.Add(World.Default.CreateEntity(), new Play2DAudioRequest { Type = AudioType.SpellCast });
            Game.Frames(1);
            // Once the first clip ends, the next request reuses that same source.
            Assert.Same(pooled, audio.sources.Single(s => s.isPlaying));

            Game.Frames(60);
            var requests3D = World.Default.GetStash<Play3DAudioRequest>();
            requests3D.Add(World.Default.CreateEntity(), new Play3DAudioRequest { Type = AudioType.Footstep, Position = new Vector3(30f, 0f, 0f) });
            Game.Frames(1);
            // A footstep at x 30 starts no source, but one at x 15 does, and it plays at the
            // requested position.
            Assert.DoesNotContain(audio.sources, s => s.isPlaying);
            requests3D.Add(World.Default.CreateEntity(), new Play3DAudioRequest { Type = AudioType.Footstep, Position = new Vector3(15f, 0f, 0f) });
            Game.Frames(1);
            Assert.Equal(new Vector3(15f, 0f, 0f), audio.sources.Single(s => s.isPlaying).transform.position);
        }
    }
}
