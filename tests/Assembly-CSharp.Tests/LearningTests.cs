/*
 * Drives the "Learning" tutorial scene with fixed frame counts and clicks, and reads its UI
 * through object names: the typed label, five letter slots, five word texts and the silence fill
 * icons. OpenWheel steps through the tutorial until the wheel unlocks and opens it, Pick aims the
 * mouse at a letter's slot and clicks, and CompleteWord picks every letter of one word. The tests
 * check word filtering and colouring, spell readying and casting, silence timers, and the final
 * save and lobby request. The frame counts tie each test to the tutorial's timing.
 */
using System;
using System.IO;
using System.Linq;
using Configs;
using Features.Saves;
using Features.Spells.Components;
using Features.Wheel.Components;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class LearningTests
    {
        private static string Label => Game.Find("Label").GetComponent<TextMeshProUGUI>().text;

        /// <summary>
        /// Texts of the slots Letter0 to Letter4 in slot order; the slot index is what Pick turns
        /// into an angle.
        /// </summary>
        private static string[] Letters => Enumerable.Range(0, 5).Select(k => Game.Find($"Letter{k}").GetComponentInChildren<Text>().text).ToArray();

        private static string Word(int i) => Game.Find($"Word{i}").GetComponent<Text>().text;

        /// <summary>
        /// Fill amount of the Image under the named icon.
        /// </summary>
        private static float Fill(string icon) => Game.Find(icon).GetComponentInChildren<Image>().fillAmount;

        // Through the typing, left click and timer steps to the one that unlocks the wheel, then a right click.
        private static void OpenWheel()
        {
            Game.Start("Learning");
            Game.Frames(60);
            Game.Click("left");
            Game.Frames(125);
            Game.Click("right");
        }

        // The mouse towards the letter's slot (k * 72° clockwise from up), then a left click.
        private static void Pick(string[] letters, char letter)
        {
            // E.g. slot 2 gives 144°, so the mouse moves by about (588, -809), down and to the
            // right.
            var angle = Array.IndexOf(letters, letter.ToString()) * 72f * Mathf.Deg2Rad;
            Game.Mouse(1000f * Mathf.Sin(angle), 1000f * Mathf.Cos(angle));
            Game.Click("left");
        }

        private static void CompleteWord(int word)
        {
            OpenWheel();
            // Read once before picking, because each pick changes the wheel.
            var letters = Letters;
            foreach (var letter in Word(word)) Pick(letters, letter);
        }

        [Fact]
        public void Steps_type_their_text_and_advance_on_typing_a_click_and_the_timer_and_a_pausing_step_stops_time()
        {
            Game.Start("Learning");
            Game.Frames(20);
            Assert.InRange(Label.Length, 5, 15);
            // The arguments are expected-prefix first, so the partly typed Label must be a prefix
            // of the full greeting.
            Assert.StartsWith(Label, "Welcome, apprentice!");
            // Time stands still while the first step types; 30 frames later it runs again and the
            // next step is typing.
            Assert.Equal(0f, Time.timeScale);

            Game.Frames(30);
            Assert.Equal(1f, Time.timeScale);
            Assert.StartsWith("Le", Label);
            Game.Frames(10);
            Game.Click("left");
            Game.Frames(100);
            // The click advanced the step, and 100 frames later its text is fully typed.
            Assert.Equal("Casting silences you a while.", Label);
            Game.Frames(25);
            Assert.StartsWith("Ri", Label);
        }

        [Fact]
        public void The_wheel_stays_shut_until_a_step_unlocks_it_then_right_click_opens_five_letters_and_five_words()
        {
            Game.Start("Learning");
            Game.Frames(60);
            // Before the unlocking step, a right click leaves the lock tag in place and opens no
            // session.
            Game.Click("right");
            Assert.Single(Game.With<WheelLockTag>());
            Assert.Empty(Game.With<WheelSession>());

            Game.Click("left");
            Game.Frames(125);
            Game.Click("right");
            Assert.Empty(Game.With<WheelLockTag>());
            Assert.Single(Game.With<WheelSession>());
            Assert.Equal(5, Letters.Distinct().Count());
            // Every word has five letters, all taken from the wheel's letters.
            Assert.All(Enumerable.Range(0, 5).Select(Word), w => Assert.True(w.Length == 5 && w.All(c => Letters.Contains(c.ToString()))));
            // The displayed words, in index order, match the WheelWord components sorted by Index.
            Assert.Equal(Enumerable.Range(0, 5).Select(Word), Game.With<WheelWord>().Select(e => Game.Get<WheelWord>(e)).OrderBy(w => w.Index).Select(w => w.Word));
        }

        [Fact]
        public void A_picked_letter_drops_the_words_that_do_not_match_and_colours_the_others()
        {
            OpenWheel();
            var words = Enumerable.Range(0, 5).Select(Word).ToArray();
            // The first letter of word 1, so at least that word survives the pick.
            var first = words[1][0];
            Pick(Letters, first);

            var kept = Enumerable.Range(0, 5).Where(i => words[i][0] == first).ToArray();
            // With the default seed, at least one word must start with another letter and be
            // dropped.
            Assert.True(kept.Length < 5);
            Assert.Equal(kept, Game.With<WheelWord>().Select(e => Game.Get<WheelWord>(e).Index).OrderBy(i => i));
            // A kept word shows the matched prefix in green and the rest in white.
            foreach (var i in kept) Assert.Equal($"<color=#00FF00>{first}</color><color=#FFFFFF>{words[i][1..]}</color>", Word(i));
            Assert.Equal(Color.yellow, Game.Find($"Letter{Array.IndexOf(Letters, first.ToString())}").GetComponent<Image>().color);
        }

        [Fact]
        public void A_whole_word_readies_its_spell_which_the_next_left_click_casts_and_the_wheel_is_silenced_for_its_cooldown()
        {
            // Word 2 is expected to ready the Ice spell, and completing it closes the wheel.
            CompleteWord(2);
            Assert.Empty(Game.With<WheelSession>());
            var readied = Game.With<SpawnSpellComponent>().Single();
            Assert.Equal(SpellType.Ice, Game.Get<SpawnSpellComponent>(readied).SpellType);

            Game.Frames(60);
            Game.Click("left");
            Assert.Single(Game.All<Transform>(), t => t.name == "IceSpell(Clone)");
            // Casting a readied spell adds no SilenceComponent; instead the wheel is silenced for
            // about 5 s, read right after the click.
            Assert.Empty(Game.With<SilenceComponent>());
            var player = Game.With<WheelSilenceComponent>().Single();
            Assert.InRange(Game.Get<WheelSilenceComponent>(player).ExistTime, 4.9f, 5f);
            Game.Frames(60);
            // One second at 60 frames per second leaves 4 of 5 s, a fill of 0.8.
            Assert.InRange(Fill("WheelSilenceIcon"), 0.75f, 0.85f);
        }

        [Fact]
        public void A_letter_that_matches_no_word_closes_the_wheel_and_the_tutorial_lifts_the_silence_a_frame_later()
        {
            OpenWheel();
            var letters = Letters;
            var words = Enumerable.Range(0, 5).Select(Word).ToArray();
            // Picks the first letter that starts no word.
            Pick(letters, letters.Select(l => l[0]).First(l => words.All(w => w[0] != l)));

            Assert.DoesNotContain(Game.All<Transform>(), t => t.name == "WheelCanvas");
            Assert.Single(Game.With<WheelSilenceComponent>());
            Game.Frames(1);
            // The wheel silence is present right after the miss, and the tutorial removes it
            // within one frame.
            Assert.Empty(Game.With<WheelSilenceComponent>());
            Game.Frames(10);
            Assert.StartsWith("No", Label);

            Game.Click("right");
            Assert.Single(Game.With<WheelSession>());
        }

        [Fact]
        public void A_left_click_without_a_readied_spell_casts_the_default_spell_and_silences_casting()
        {
            Game.Start("Learning");
            Game.Frames(60);
            Game.Click("left");
            Assert.Equal(new Vector3(0f, 1f, 3f), Game.Find("DefaultSpell(Clone)").transform.position);
            var player = Game.With<SilenceComponent>().Single();
            // About 3 s of silence, read right after the cast.
            Assert.InRange(Game.Get<SilenceComponent>(player).ExistTime, 2.9f, 3f);

            Game.Frames(90);
            // 90 frames, 1.5 s at 60 frames per second, leave half of 3 s, a fill of 0.5.
            Assert.InRange(Fill("SilenceIcon"), 0.45f, 0.55f);
            Game.Frames(100);
            Assert.DoesNotContain(Game.All<Transform>(), t => t.name == "SilenceIcon");
        }

        [Fact]
        public void The_last_step_saves_learningCompleted_and_requests_the_lobby_at_the_portal()
        {
            CompleteWord(0);
            Game.Frames(60);
            Game.Click("left");
            // Waits at most 120 frames and stops as soon as the fade request is logged.
            for (var i = 0; i < 120 && !Game.Log.Contains("Fade -> Lobby"); i++) Game.Frames(1);

            Assert.Contains("Fade -> Lobby", Game.Log);
            Assert.Equal("portal", Saves.Data.nextSpawnId);
            // The text check expects the saved JSON to have a space after the colon.
            Assert.Contains("\"learningCompleted\": true", File.ReadAllText(Path.Combine(Game.DataPath, "saves.json")));
        }
    }
}
