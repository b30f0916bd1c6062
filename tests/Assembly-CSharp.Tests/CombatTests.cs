/*
 * Starts the "DungeonTest" scene with seed 7 and drives it frame by frame to check enemy spawning,
 * patrol, combat, spell damage, splash hits, player death and wheel silence. The static helpers
 * read components of the single player entity and of the entities carrying EnemyAiComponent.
 * InArena moves the player and chosen enemies to one spot and resets their AI, so a test sees only
 * those enemies react. Durations are checked by counting frames and dividing by 60, so every
 * timing assertion assumes 60 frames per second.
 */
using System.Collections.Generic;
using System.Linq;
using Configs;
using Contexts;
using Features.Character.Components;
using Features.Dungeon.Components;
using Features.Enemies;
using Features.Health.Components;
using Features.Movement.Components;
using Features.Spells.Components;
using Features.Stats.Components;
using Features.Wheel.Components;
using GlobalTags;
using Scellecs.Morpeh;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using AudioType = Configs.AudioType;

namespace Tests
{
    public class CombatTests
    {
        /// <summary>
        /// Where arena tests put the player; enemy offsets and all distances checked in those tests
        /// are measured from this point.
        /// </summary>
        private static readonly Vector3 Arena = new(-60f, 0f, -60f);

        /// <summary>
        /// Single() throws unless exactly one GameContext exists, so a scene with none or two fails
        /// every test that reads settings.
        /// </summary>
        private static GameContext Context => Game.All<GameContext>().Single();

        private static EnemySettingsSo Settings => Context.enemySettingsSo;

        private static Entity Player => Game.With<PlayerTag>().Single();

        private static Entity[] Enemies => Game.With<EnemyAiComponent>();

        private static Transform Body(Entity entity) => Game.Get<TransformComponent>(entity).Transform;

        private static ref EnemyAiComponent Ai(Entity entity) => ref Game.Get<EnemyAiComponent>(entity);

        private static float Health(Entity entity) => Game.Get<HealthComponent>(entity).Current;

        /// <summary>
        /// Distance on the ground plane with height ignored: (0,5,0) and (3,0,4) are 5 apart, not
        /// about 7.07.
        /// </summary>
        private static float Flat(Vector3 a, Vector3 b) => Vector3.Distance(new Vector3(a.x, 0f, a.z), new Vector3(b.x, 0f, b.z));

        // Runs frames until done; returns how many.
        private static int Until(System.Func<bool> done, int frames = 300)
        {
            // done() is checked before each frame, so a condition already true returns 0 without
            // running a frame; with the default 300, it throws after 300 failed checks, and 300
            // frames have been run by then.
            for (var n = 0; n < frames; n++, Game.Frames(1))
                if (done()) return n;
            throw new Xunit.Sdk.XunitException("not reached");
        }

        // The player, looking along +z, and idle enemies at the given offsets, in an arena away from the rooms.
        private static Entity[] InArena(params Vector3[] offsets)
        {
            Game.Start("DungeonTest", 7);
            Body(Player).position = Arena;
            var enemies = Enemies.Take(offsets.Length).ToArray();
            for (var i = 0; i < enemies.Length; i++)
            {
                Body(enemies[i]).position = Arena + offsets[i];
                // Replacing the whole component resets every other AI field to its default; the
                // large IdleTimer keeps the enemy from starting a patrol walk, which the next test
                // shows happens once the timer is 0.
                Ai(enemies[i]) = new EnemyAiComponent { IdleTimer = 100f, HomePosition = Arena + offsets[i] };
            }
            return enemies;
        }

        [Fact]
        public void Unsafe_rooms_get_enemies_per_cell_inside_their_walls_and_the_game_music_plays()
        {
            Game.Start("DungeonTest", 7);
            var world = Context.worldSettingsSo;
            // Homes are taken in entity order, so the check below assumes enemies were made room
            // by room in the same order the unsafe tiles are listed.
            var homes = new Queue<Vector3>(Enemies.Select(e => Ai(e).HomePosition));
            foreach (var room in Game.With<UnsafeTileTag>())
            {
                var tile = Game.Get<TileComponent>(room);
                // Half the room's dimensions minus the wall padding gives the allowed offset from
                // the tile centre; for example, dimensions 10 by 10 with padding 1 allow up to 4
                // on each axis. The y of the 2D size bounds the z offset.
                var size = tile.Type switch
                {
                    TileType.TwoByTwo => world.room2X2Dimensions,
                    TileType.ThreeByOne => world.room3X1Dimensions,
                    TileType.OneByThree => world.room1X3Dimensions,
                    _ => world.room1X1Dimensions
                } / 2f - Vector2.one * world.enemyWallPadding;
                // Each occupied cell contributes enemiesPerCell homes, so a 2x2 room with 2 per
                // cell checks 8 homes.
                for (var i = 0; i < tile.OccupiedCells.Count * world.enemiesPerCell; i++)
                {
                    var offset = homes.Dequeue() - tile.TilePosition;
                    Assert.True(Mathf.Abs(offset.x) <= size.x && Mathf.Abs(offset.z) <= size.y);
                }
            }
            // Dequeue throws if there are too few enemies, and this catches too many, so together
            // they pin the exact count.
            Assert.Empty(homes);

            var music = Game.All<AudioContext>().Single().backgroundSource;
            Assert.True(music.isPlaying && music.loop && music.clip.name == nameof(AudioType.Game));
        }

        [Fact]
        public void An_idle_enemy_walks_to_patrol_points_and_idles_again()
        {
            Game.Start("DungeonTest", 7);
            // The enemy farthest from the player on the ground plane is the one chosen for the
            // patrol test.
            var enemy = Enemies.OrderBy(e => Flat(Body(e).position, Body(Player).position)).Last();
            var (home, walked) = (Ai(enemy).HomePosition, 0f);
            for (var walk = 0; walk < 4; walk++)
            {
                // A zero idle timer makes the next frame choose a patrol point and switch to
                // PatrolMove.
                Ai(enemy).IdleTimer = 0f;
                Game.Frames(1);
                var target = Ai(enemy).PatrolTarget; // home when the random point is off the navmesh
                Assert.Equal(EnemyState.PatrolMove, Ai(enemy).State);
                Assert.True(Flat(home, target) <= Settings.patrolRadius);
                Until(() => Ai(enemy).State == EnemyState.PatrolIdle);
                Assert.True(Flat(Body(enemy).position, target) <= 0.8f);
                // Reaching the point must draw a fresh idle time within the configured range.
                Assert.InRange(Ai(enemy).IdleTimer, Settings.minIdleTime, Settings.maxIdleTime);
                walked = Mathf.Max(walked, Flat(home, target));
            }
            // The target may be home itself, so this requires at least one of the four walks to
            // reach a point more than 1 unit away.
            Assert.True(walked > 1f);
        }

        [Fact]
        public void An_enemy_that_sees_the_player_faces_it_keeps_its_distance_and_casts_then_searches_out_of_sight()
        {
            var enemy = InArena(new Vector3(0f, 0f, 12f))[0];
            Game.Frames(1);
            Assert.Equal(EnemyState.Combat, Ai(enemy).State);

            var casts = new List<float>();
            for (var frame = 1; frame < 240; frame++)
            {
                // New spells are found by diffing the SpellTag set from before and after each
                // frame, and are timed as frame/60 seconds.
                var spells = Game.With<SpellTag>();
                Game.Frames(1);
                var toPlayer = (Arena - Body(enemy).position).normalized;
                foreach (var spell in Game.With<SpellTag>().Except(spells))
                {
                    casts.Add(frame / 60f);
                    // A dot above 0.99 allows about 8 degrees between the spell's direction and
                    // the line to the player.
                    Assert.True(Vector3.Dot(Game.Get<MovementComponent>(spell).MoveVector, toPlayer) > 0.99f);
                }
                // The first second is left for the enemy to move into its preferred band; after
                // that the distance may exceed the maximum by 0.2, and the facing check allows
                // about 5.7 degrees (dot 0.995).
                if (frame < 60) continue;
                Assert.InRange(Flat(Body(enemy).position, Arena), Settings.preferredMinDistance, Settings.preferredMaxDistance + 0.2f);
                Assert.True(Vector3.Dot(Body(enemy).forward, toPlayer) > 0.995f);
            }
            // 239 frames are about 4 seconds, long enough for exactly three casts.
            Assert.Equal(3, casts.Count);
            Assert.InRange(casts[0], Settings.castTime, Settings.castTime + 0.05f);
            // After the first cast lands at castTime, each later cast waits the cooldown plus
            // another cast time.
            Assert.Equal(Settings.attackCooldown + Settings.castTime, casts[1] - casts[0], 0.02f);

            var lastSeen = Ai(enemy).LastKnownPlayerPosition;
            // Moving the player 40 units behind breaks sight within one frame, so the enemy must
            // head for where it last saw the player.
            Body(Player).position = Arena + new Vector3(0f, 0f, -40f);
            Game.Frames(1);
            Assert.Equal(EnemyState.InvestigateLastKnown, Ai(enemy).State);
            Until(() => Flat(Body(enemy).position, lastSeen) <= 1.2f);
            // Frames from arrival to PatrolIdle, divided by 60, must match the search time within
            // 0.05 s.
            var searched = Until(() => Ai(enemy).State == EnemyState.PatrolIdle) / 60f;
            Assert.Equal(Settings.searchTimeAtLastKnownPos, searched, 0.05f);
        }

        [Fact]
        public void A_player_spell_flies_ahead_hits_an_enemy_with_crit_and_armour_flashes_it_summons_its_charm_and_kills_it()
        {
            var (enemy, max) = (InArena(new Vector3(0f, 0f, 20f))[0], 100f);
            Game.Get<HealthComponent>(enemy).Current = max;
            // Crit chance 1 makes every hit crit, and the armour penetration enters the damage
            // formula checked below.
            ref var stats = ref Game.Get<StatsComponent>(Player);
            (stats.CritChance, stats.ArmorPenetration) = (1f, 1f);
            var spell = Context.spellSettings.Get(SpellType.Default).Stats + stats;
            var skin = Body(enemy).GetComponentInChildren<MeshRenderer>();
            var (material, charm) = (skin.sharedMaterial, Context.spellParent.GetChild(0));
            Game.Frames(20);
            Game.Click("left");
            Game.Frames(5);
            // Five frames after the click the spell must be 4 to 6 units ahead of the player along
            // +z.
            Assert.InRange(Game.All<Transform>().Single(t => t.name == "DefaultSpell(Clone)").position.z - Arena.z, 4f, 6f);

            Until(() => Health(enemy) < max, 120);
            // For example, damage 10, crit multiplier 2, armour 3 and penetration 1 give 20 − 2 =
            // 18, leaving 82 of 100.
            var dealt = spell.Damage * spell.CritMultiplier - Mathf.Max(0f, Settings.enemyStats.Armor - spell.ArmorPenetration);
            Assert.Equal(max - dealt, Health(enemy));
            // During the flash the enemy shows a white material; after flashDuration in frames
            // plus one, the original shared material must be back.
            Assert.Equal(Color.white, skin.sharedMaterial.color);
            Assert.True(charm.gameObject.activeSelf && Flat(charm.position, Body(enemy).position) < 1.5f);
            Game.Frames(Mathf.CeilToInt(Settings.flashDuration * 60f) + 1);
            Assert.Same(material, skin.sharedMaterial);
            Assert.DoesNotContain(Game.All<Transform>(), t => t.name == "DefaultSpell(Clone)");

            Game.Get<HealthComponent>(enemy).Current = 1f;
            // Waits silenceTime in frames before the second click, so the finishing cast is not
            // blocked.
            Game.Frames(Mathf.CeilToInt(Context.worldSettingsSo.silenceTime * 60f));
            var body = Body(enemy);
            Game.Click("left");
            // Polls until the destroyed enemy's Transform compares as false, then checks its
            // entity was disposed too.
            Until(() => !body, 120);
            Assert.True(World.Default.IsDisposed(enemy));
        }

        [Fact]
        public void A_splash_spell_reaches_other_enemies_within_HitRadius_up_to_MaxTargets()
        {
            var hit = new Vector3(0f, 0f, 20f);
            // With Fire's radius of 4 around the first enemy, the three at 2, 2 and 3 units are in
            // reach and the one at 6 is not.
            var enemies = InArena(hit, hit + Vector3.right * 2f, hit + Vector3.left * 2f, hit + Vector3.forward * 3f, hit + Vector3.right * 6f);
            var fire = Context.spellSettings.Get(SpellType.Fire); // HitRadius 4
            var readied = World.Default.CreateEntity(); // as a completed word readies it
            // Adds a pending Fire spell cast by the player, so the next left click fires Fire
            // instead of the default spell.
            World.Default.GetStash<SpawnSpellComponent>().Add(readied, new SpawnSpellComponent(SpellType.Fire, Vector3.zero, Vector3.zero) { Caster = Player });
            Game.Frames(20);
            Game.Click("left");
            var max = Settings.enemyStats.MaxHealth;
            Until(() => Health(enemies[0]) < max, 120);
            // The first enemy takes one of MaxTargets, so exactly MaxTargets − 1 of the three
            // nearby enemies must be hurt.
            Assert.Equal(fire.MaxTargets - 1, enemies[1..4].Count(e => Health(e) < max));
            Assert.Equal(max, Health(enemies[4]));
        }

        [Fact]
        public void Enemy_spells_lower_the_health_bar_and_the_player_at_zero_health_is_sent_to_the_death_scene()
        {
            InArena(new Vector3(0f, 0f, 8f));
            var (world, fill) = (Context.worldSettingsSo, Context.healthBarView.GetComponentInChildren<Image>());
            Until(() => Health(Player) < world.playerStats.MaxHealth, 120);
            // Thirty frames give the bar time to reach the new value before it is compared to
            // three decimal places.
            Game.Frames(30);
            Assert.Equal(Health(Player) / world.playerStats.MaxHealth, fill.fillAmount, 3);

            // At 1 health the next enemy hit should be fatal, and the log must show the death
            // transition into the death scene.
            Game.Get<HealthComponent>(Player).Current = 1f;
            Until(() => Game.Scene == world.deathSceneName, 200);
            Assert.Contains($"{world.deathTransition} -> {world.deathSceneName}", Game.Log);
        }

        [Fact]
        public void A_failed_word_silences_the_wheel_for_wheelSilenceTime_and_its_icon_counts_down()
        {
            Game.Start("DungeonTest", 7);
            var time = Context.worldSettingsSo.wheelSilenceTime;
            Game.Frames(20);
            Game.Click("right");
            var letters = Game.Get<WheelSession>(Game.With<WheelSession>().Single()).SelectedLetters;
            var words = Game.With<WheelWord>().Select(w => Game.Get<WheelWord>(w).Word).ToList();
            // Picks a wheel slot whose letter begins none of the words, so choosing it fails the
            // word; First throws if no such slot exists.
            var slot = Enumerable.Range(0, 5).First(k => words.All(w => w[0] != letters[k]));
            // Slots sit 72 degrees apart on a circle of radius 60, measured clockwise from +y:
            // slot 1 is at about (57.1, 18.5).
            Game.Mouse(Mathf.Sin(slot * 72f * Mathf.Deg2Rad) * 60f, Mathf.Cos(slot * 72f * Mathf.Deg2Rad) * 60f);
            Game.Click("left");
            Assert.Empty(Game.With<WheelSession>());
            // The failed word must end the session and give the player a silence lasting
            // wheelSilenceTime, compared to one decimal place.
            Assert.Equal(time, Game.Get<WheelSilenceComponent>(Player).ExistTime, 1);

            Game.Frames(60);
            var icon = Game.Find("WheelSilenceIcon");
            // After one second the icon's fill shows the remaining share: with a silence of 5
            // seconds, 4/5 = 0.8.
            Assert.Equal((time - 1f) / time, icon.GetComponentInChildren<Image>().fillAmount, 1);
            // Runs out the remaining time plus one frame; after that the icon is hidden and right
            // click opens a wheel again.
            Game.Frames(Mathf.CeilToInt((time - 1f) * 60f) + 1);
            Assert.False(icon.activeSelf);
            Game.Click("right");
            Assert.Single(Game.With<WheelSession>());
        }
    }
}
