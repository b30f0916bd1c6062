/*
 * Turns each SpawnEnemyRequest into a live enemy. Stashes are looked up once in OnAwake; on update
 * each request's prefab is instantiated at the requested pose, the request entity is deleted, and
 * a new entity is built with transform, controller, movement, input, rotation, AI, stats and
 * health components. An EntityLink on the GameObject is then pointed at the new entity and marked
 * Enemy, so physics callbacks can map colliders back to it.
 */
using Configs;
using Features.Character.Components;
using Features.Enemies;
using Features.Health.Components;
using Features.Input.Components;
using Features.Movement.Components;
using Features.Rotation.Components;
using Features.Spawn.Requests;
using Features.Stats.Components;
using GlobalTags;
using Scellecs.Morpeh;
using UnityEngine;
using Utils;
using Random = UnityEngine.Random;

namespace Features.Spawn.Systems
{
    public class EnemySpawnSystem : ISystem
    {
        public World World { get; set; }

        private Filter _filter;
        private Stash<SpawnEnemyRequest> _spawnEnemyStash;
        private Stash<TransformComponent> _transformStash;
        private Stash<CharacterComponent> _characterStash;
        private Stash<MovementComponent> _movementStash;
        private Stash<RotationComponent> _rotationStash;
        private Stash<InputMoveComponent> _inputMoveStash;
        private Stash<InputLookComponent> _inputLookStash;
        private Stash<EnemyAiComponent> _aiStash;
        private Stash<EnemyTag> _enemyTagStash;
        private Stash<GroundedTag> _groundedTagStash;
        private Stash<StatsComponent> _statsStash;
        private Stash<HealthComponent> _healthStash;

        private readonly GameObject _enemyPrefab;
        private readonly EnemySettingsSo _settings;

        public EnemySpawnSystem(GameObject enemyPrefab, EnemySettingsSo settings)
        {
            _enemyPrefab = enemyPrefab;
            _settings = settings;
        }

        public void OnAwake()
        {
            _filter = World.Filter.With<SpawnEnemyRequest>().Build();
            _spawnEnemyStash = World.GetStash<SpawnEnemyRequest>();
            _transformStash = World.GetStash<TransformComponent>();
            _characterStash = World.GetStash<CharacterComponent>();
            _movementStash = World.GetStash<MovementComponent>();
            _rotationStash = World.GetStash<RotationComponent>();
            _inputMoveStash = World.GetStash<InputMoveComponent>();
            _inputLookStash = World.GetStash<InputLookComponent>();
            _aiStash = World.GetStash<EnemyAiComponent>();
            _enemyTagStash = World.GetStash<EnemyTag>();
            _groundedTagStash = World.GetStash<GroundedTag>();
            _statsStash = World.GetStash<StatsComponent>();
            _healthStash = World.GetStash<HealthComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var request = ref _spawnEnemyStash.Get(entity);
                // Copied to a local because the request entity is removed below and the position
                // is still needed as the AI home.
                var position = request.Position;

                var enemyObject = Object.Instantiate(_enemyPrefab, position, Quaternion.Euler(request.Rotation));
                var characterController = enemyObject.GetComponent<CharacterController>();

                World.RemoveEntity(entity);


                var enemyEntity = World.CreateEntity();
                _transformStash.Add(enemyEntity).Transform = enemyObject.transform;
                _characterStash.Add(enemyEntity).Controller = characterController;
                // Enemies get 0.5 for both movement modifiers; the player spawns with an input
                // modifier of 1.
                _movementStash.Add(enemyEntity).MoveModifier = 0.5f;
                World.GetStash<EnemyPathComponent>().Add(enemyEntity);
                _rotationStash.Add(enemyEntity);
                _inputLookStash.Add(enemyEntity);
                _inputMoveStash.Add(enemyEntity).MoveModifier = 0.5f;
                _groundedTagStash.Add(enemyEntity);

                ref var ai = ref _aiStash.Add(enemyEntity);
                // Each enemy starts idle on patrol, anchored to its spawn point, with a random
                // idle time between 1 and 3, so enemies spawned together get different idle
                // lengths.
                ai.State = EnemyState.PatrolIdle;
                ai.HomePosition = position;
                ai.IdleTimer = Random.Range(1f, 3f);

                _enemyTagStash.Add(enemyEntity);

                var stats = _settings.enemyStats;
                // Stats are copied from the settings as a struct value, so each enemy holds its
                // own copy.
                _statsStash.Add(enemyEntity, ref stats);
                // Health starts full: Current and Max both take MaxHealth, e.g. 100 and 100.
                _healthStash.Add(enemyEntity) = new HealthComponent
                {
                    Current = stats.MaxHealth,
                    Max = stats.MaxHealth
                };

                // Reuses an EntityLink already on the prefab or a child, otherwise adds one to the
                // root; SpellCollisionDetector and ScenePortal read Faction through it to skip
                // friendly or non-player colliders.
                var entityLink = enemyObject.GetComponentInChildren<EntityLink>();
                if (!entityLink)
                    entityLink = enemyObject.AddComponent<EntityLink>();
                entityLink.Entity = enemyEntity;
                entityLink.Faction = EntityFaction.Enemy;
            }
        }

        public void Dispose()
        {
        }
    }
}
