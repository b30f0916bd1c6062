/*
 * Runs a spell-casting timer for each enemy that is not silenced and spawns projectile request
 * entities. While an enemy is in Combat and has line of sight, it waits out AttackCooldown, spends
 * castTime in a casting phase, then fires toward the last known player position and restarts the
 * cooldown. Losing Combat or sight cancels any cast in progress but keeps the cooldown ticking
 * down. The state and sight flags come from EnemyPerceptionSystem, and IsCasting is read by
 * EnemyInputSystem to slow movement during a cast.
 */
using Configs;
using Features.Character.Components;
using Features.Spells.Components;
using GlobalTags;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Enemies
{
    public class EnemyCastSpellSystem : ISystem
    {
        public World World { get; set; }

        private Filter _filter;
        private Stash<EnemyAiComponent> _aiStash;
        private Stash<TransformComponent> _transformStash;
        private Stash<SpawnSpellComponent> _spawnSpellStash;
        private Stash<SpawnSpellRequest> _spawnSpellRequestStash;
        private Stash<EnemyTag> _enemyTagStash;

        private readonly EnemySettingsSo _settings;
        /// <summary>
        /// Supplies the extra offset added to the projectile spawn point.
        /// </summary>
        private readonly WorldSettingsSo _worldSettings;

        public EnemyCastSpellSystem(EnemySettingsSo settings, WorldSettingsSo worldSettings)
        {
            _settings = settings;
            _worldSettings = worldSettings;
        }

        public void OnAwake()
        {
            // silenced enemies cannot cast any spells, so filtering out silenced enemies
            _filter = World.Filter
                .With<EnemyTag>()
                .With<EnemyAiComponent>()
                .With<TransformComponent>()
                .Without<SilenceComponent>()
                .Build();

            _aiStash = World.GetStash<EnemyAiComponent>();
            _transformStash = World.GetStash<TransformComponent>();
            _spawnSpellStash = World.GetStash<SpawnSpellComponent>();
            _spawnSpellRequestStash = World.GetStash<SpawnSpellRequest>();
            _enemyTagStash = World.GetStash<EnemyTag>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var ai = ref _aiStash.Get(entity);
                var transform = _transformStash.Get(entity).Transform;

                if (ai.State != EnemyState.Combat || !ai.HasLineOfSight)
                {
                    // A cancelled cast is discarded, so the next attempt starts again from the
                    // full castTime.
                    ai.IsCasting = false;
                    ai.CastTimer = 0f;
                    if (ai.AttackCooldown > 0f)
                        ai.AttackCooldown -= deltaTime;
                    continue;
                }

                // The cooldown is reduced before the checks below, so a cast can begin on the same
                // frame the cooldown reaches zero.
                if (ai.AttackCooldown > 0f)
                    ai.AttackCooldown -= deltaTime;

                if (ai.IsCasting)
                {
                    ai.CastTimer -= deltaTime;
                    if (ai.CastTimer <= 0f)
                    {
                        FireSpell(transform, ai.LastKnownPlayerPosition, entity);
                        ai.IsCasting = false;
                        ai.AttackCooldown = _settings.attackCooldown;
                    }
                }
                else if (ai.AttackCooldown <= 0f)
                {
                    // With attackCooldown 2 and castTime 0.5, an enemy in sight fires roughly
                    // every 2.5 s.
                    ai.IsCasting = true;
                    ai.CastTimer = _settings.castTime;
                }
            }
        }

        /// <summary>
        /// Spawns a projectile request one unit in front of the caster plus the configured offset.
        /// It aims along a horizontal line through the target and onward to a point 30 units away,
        /// so the shot keeps flying past the target.
        /// </summary>
        private void FireSpell(Transform casterTransform, Vector3 target, Entity caster)
        {
            var startPos = casterTransform.position + (casterTransform.forward * 1.0f) + _worldSettings.enemySpellSpawnOffset; 
            
            // Compute horizontal direction towards the target
            var dir = target - startPos;
            // Flattening keeps the shot level at its spawn height, whatever the vertical gap to
            // the target.
            dir.y = 0;
            // When the target is within 0.1 units horizontally of the spawn point, the direction
            // is unusable and the caster's facing is used instead.
            if (dir.sqrMagnitude > 0.01f)
                dir.Normalize();
            else
                dir = casterTransform.forward;

            // Build long-range aim point (moves far away beyond target)
            var farPoint = startPos + (dir * 30f);

            var spellEntity = World.CreateEntity();
            // Add returns a reference, so the component is constructed in place; the caster is set
            // on the stored copy afterwards.
            _spawnSpellStash.Add(spellEntity) = new SpawnSpellComponent(SpellType.Default, startPos, farPoint);
            _spawnSpellStash.Get(spellEntity).Caster = caster;
            // The request component marks this entity as a spell still to be spawned.
            _spawnSpellRequestStash.Add(spellEntity);
            _enemyTagStash.Add(spellEntity); // Marks enemy spell projectiles for damage calculation
        }

        public void Dispose()
        {
        }
    }
}
