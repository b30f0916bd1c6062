/*
 * Turns each flagged spawn request into a live spell. It looks up the spell's settings by type and
 * instantiates the prefab facing from the spawn point to the target. It then creates a spell
 * entity that moves along that direction and holds the prefab's rigidbody. The prefab's collision
 * detector gets the world, the caster and the combined stats. A non-default spell from a request
 * without EnemyTag also starts a wheel cooldown on players. The request entity is then removed, so
 * the next cast starts again from an empty spawn stash.
 */
using System;
using Configs;
using Features.Movement.Components;
using Features.Spells.Components;
using Features.Spells.MonoBeh;
using Features.Stats.Components;
using Features.Wheel.Components;
using GlobalTags;
using Scellecs.Morpeh;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Features.Spells.Systems
{
    public class SpawnSpellSystem : ISystem, IInitializer, IDisposable
    {
        private Filter _spawnFilter;
        private Filter _playerFilter;

        private Stash<SpawnSpellComponent> _spawnSpellStash;
        private Stash<MovementComponent> _movementStash;
        private Stash<RigidbodyComponent> _rigidbodyStash;
        private Stash<SpellTag> _spellStash;
        private Stash<WheelSilenceComponent> _wheelSilenceStash;
        private Stash<EnemyTag> _enemyTagStash;
        private Stash<StatsComponent> _statsStash;

        private readonly SpellSettings _spellSettings;

        public World World { get; set; }

        public SpawnSpellSystem(SpellSettings spellSettings)
        {
            _spellSettings = spellSettings;
        }

        public void OnAwake()
        {
            _spawnFilter = World.Filter
                .With<SpawnSpellComponent>()
                .With<SpawnSpellRequest>()
                .Build();

            _playerFilter = World.Filter.With<PlayerTag>().Build();

            _spawnSpellStash = World.GetStash<SpawnSpellComponent>();
            _movementStash = World.GetStash<MovementComponent>();
            _rigidbodyStash = World.GetStash<RigidbodyComponent>();
            _spellStash = World.GetStash<SpellTag>();
            _wheelSilenceStash = World.GetStash<WheelSilenceComponent>();
            _enemyTagStash = World.GetStash<EnemyTag>();
            _statsStash = World.GetStash<StatsComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _spawnFilter)
            {
                ref var spawnSpellComponent = ref _spawnSpellStash.Get(entity);

                var spawnPosition = spawnSpellComponent.SpawnPosition;
                var targetPosition = spawnSpellComponent.TargetPosition;
                var data = _spellSettings.Get(spawnSpellComponent.SpellType);

                Debug.Log(spawnSpellComponent.SpellType);
                Debug.Log(data.Prefab);

                // This normalized spawn-to-target direction both orients the prefab and becomes
                // the spell's move vector.
                var direction = (targetPosition - spawnPosition).normalized;
                var rotation = Quaternion.LookRotation(direction);

                var spellGo = Object.Instantiate(data.Prefab, spawnPosition, rotation);

                var spellEntity = World.CreateEntity();
                _spellStash.Add(spellEntity);

                ref var moveComponent = ref _movementStash.Add(spellEntity);
                moveComponent.MoveVector = direction;

                var spellView = spellGo.GetComponent<SpellView>();
                ref var rigidbodyComponent = ref _rigidbodyStash.Add(spellEntity);
                rigidbodyComponent.Value = spellView.Rigidbody;

                // combine caster's stats with spell stats
                var caster = spawnSpellComponent.Caster;
                // Caster stats are added to the spell's own stats only while the caster entity
                // still exists and has stats. Otherwise the spell's base stats are used alone.
                // With caster damage 10 and spell damage 5, the detector gets 15.
                var spellStats = !World.IsDisposed(caster) && _statsStash.Has(caster)
                    ? _statsStash.Get(caster) + data.Stats
                    : data.Stats;
                
                var detector = spellView.CollisionDetector;
                detector.World = World;
                detector.SpellType = spawnSpellComponent.SpellType;
                // CasterIsEnemy and the cooldown check below both test EnemyTag on the request
                // entity.
                detector.CasterIsEnemy = _enemyTagStash.Has(entity);
                detector.Caster = caster;
                detector.Damage = spellStats.Damage;
                detector.CritChance = spellStats.CritChance;
                detector.CritMultiplier = spellStats.CritMultiplier;
                detector.ArmorPenetration = spellStats.ArmorPenetration;
                detector.MaxTargets = data.MaxTargets;
                detector.HitRadius = data.HitRadius;

                // A cooldown starts only when no entity holds WheelSilenceComponent yet, so a
                // running cooldown isn't restarted. Each player gets the spell's Cooldown as its
                // time.
                if (!_enemyTagStash.Has(entity)
                    && spawnSpellComponent.SpellType != SpellType.Default
                    && _wheelSilenceStash.IsEmpty())
                {
                    foreach (var playerEntity in _playerFilter)
                    {
                        _wheelSilenceStash.Add(playerEntity, new WheelSilenceComponent(data.Cooldown));
                    }
                }

                // Removing the whole request entity also drops its SpawnSpellComponent, so
                // CastSpellSystem builds a fresh Default request on the next cast.
                World.RemoveEntity(entity);
            }
        }

        public void Dispose()
        {
        }
    }
}
