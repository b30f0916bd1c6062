/*
 * Turns cast events from unsilenced entities with a transform into spawn requests. The caster's
 * yaw gives a spawn point a little ahead of it. Its yaw and pitch together give an aim point far
 * along its view. If no entity holds a SpawnSpellComponent, a new Default-spell entity is created.
 * Otherwise every existing SpawnSpellComponent entity is reused: it gets the caster, gets the
 * computed positions if its own are unset, and is flagged with SpawnSpellRequest for
 * SpawnSpellSystem.
 */
using System;
using Configs;
using Features.Character.Components;
using Features.Input.Events;
using Features.Rotation.Components;
using Features.Spells.Components;
using Features.Wheel.Components;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Spells.Systems
{
    public class CastSpellSystem : ISystem, IInitializer, IDisposable
    {
        private Filter _castSpellFilter;
        private Filter _spawnSpellComponentFilter;

        private Stash<TransformComponent> _transformStash;
        private Stash<SpawnSpellComponent> _spawnSpellComponentStash;
        private Stash<SpawnSpellRequest> _spawnSpellRequestStash;
        private Stash<WheelSilenceComponent> _wheelSilenceStash;
        private Stash<RotationComponent> _rotationStash;

        private readonly WorldSettingsSo _worldSettings;

        public World World { get; set; }

        public CastSpellSystem(WorldSettingsSo worldSettings)
        {
            _worldSettings = worldSettings;
        }

        public void OnAwake()
        {
            _castSpellFilter = World.Filter
                .With<CastSpellEvent>()
                .With<TransformComponent>()
                .Without<SilenceComponent>()
                .Build();

            _spawnSpellComponentFilter = World.Filter.With<SpawnSpellComponent>().Build();

            _spawnSpellComponentStash = World.GetStash<SpawnSpellComponent>();
            _spawnSpellRequestStash = World.GetStash<SpawnSpellRequest>();
            _transformStash = World.GetStash<TransformComponent>();
            _wheelSilenceStash = World.GetStash<WheelSilenceComponent>();
            _rotationStash = World.GetStash<RotationComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _castSpellFilter)
            {
                ref var transformComponent = ref _transformStash.Get(entity);
                ref var rotationComponent = ref _rotationStash.Get(entity);

                // The spawn offset uses yaw alone so it stays level, and pitch only affects the
                // aim. With yaw 90 the 3-unit offset lies along world +X whatever the pitch.
                var yawRotation = Quaternion.Euler(0, rotationComponent.Yaw, 0);
                var fullRotation = Quaternion.Euler(rotationComponent.Pitch, rotationComponent.Yaw, 0);

                var spawnPosition = transformComponent.Transform.position
                                    + yawRotation * Vector3.forward * 3
                                    + _worldSettings.playerSpellSpawnOffset;

                // The aim point is 60 units along the full look direction, so the direction
                // SpawnSpellSystem computes from spawn to target equals that look direction.
                var targetPosition = spawnPosition + fullRotation * Vector3.forward * 60;

                // IsEmpty is true when no entity in the world holds a SpawnSpellComponent.
                if (_spawnSpellComponentStash.IsEmpty())
                {
                    var spawnRequest = World.CreateEntity();

                    _spawnSpellComponentStash.Add(spawnRequest, new SpawnSpellComponent(
                        SpellType.Default,
                        spawnPosition,
                        targetPosition));

                    _spawnSpellComponentStash.Get(spawnRequest).Caster = entity;
                    _spawnSpellRequestStash.Add(spawnRequest);
                }
                else
                {
                    foreach (var spawnRequest in _spawnSpellComponentFilter)
                    {
                        ref var spellComponent = ref _spawnSpellComponentStash.Get(spawnRequest);
                        // A zero spawn position serves as "not set yet". Only then are both
                        // positions filled in, so a request that already has positions keeps them.
                        if (spellComponent.SpawnPosition == Vector3.zero)
                        {
                            spellComponent.SpawnPosition = spawnPosition;
                            spellComponent.TargetPosition = targetPosition;
                        }

                        spellComponent.Caster = entity;
                        // Every SpawnSpellComponent entity is flagged, so with several such
                        // entities one cast flags all of them.
                        _spawnSpellRequestStash.Add(spawnRequest);
                    }
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
