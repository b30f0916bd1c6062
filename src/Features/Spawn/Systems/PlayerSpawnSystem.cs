/*
 * Consumes SpawnPlayerRequest entities: each instantiates the player prefab at the requested pose,
 * deletes the request, and builds a player entity with controller, animator, movement, input,
 * rotation, jump, silence, stats and health components plus a PlayerTag. It links the GameObject
 * back to that entity with Player faction and creates a second entity carrying the
 * PlayerTargetView transform under a PlayerTargetTag.
 */
using Configs;
using Features.Animator.Components;
using Features.Camera.Views;
using Features.Character.Components;
using Features.Health.Components;
using Features.Input.Components;
using Features.Jump;
using Features.Movement.Components;
using Features.Rotation.Components;
using Features.Spawn.Requests;
using Features.Spells.Components;
using Features.Stats.Components;
using GlobalTags;
using Scellecs.Morpeh;
using UnityEngine;
using Utils;

namespace Features.Spawn.Systems
{
    public class PlayerSpawnSystem : ISystem
    {
        public World World { get; set; }
        
        private Filter _filter;
        private Stash<SpawnPlayerRequest> _spawnPlayerStash;

        private readonly GameObject _playerPrefab;
        private readonly WorldSettingsSo _worldSettings;

        public PlayerSpawnSystem(GameObject playerPrefab, WorldSettingsSo worldSettings)
        {
            _playerPrefab = playerPrefab;
            _worldSettings = worldSettings;
        }

        public void OnAwake()
        {
            _filter = World.Filter
                .With<SpawnPlayerRequest>()
                .Build();

            _spawnPlayerStash = World.GetStash<SpawnPlayerRequest>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var request = ref _spawnPlayerStash.Get(entity);

                var playerObject = Object.Instantiate(_playerPrefab, request.Position,
                    Quaternion.Euler(request.Rotation));

                // The pose was already used by Instantiate, so the request entity can go before
                // the player is built.
                World.RemoveEntity(entity);


                var playerEntity = World.CreateEntity();
                // CharacterController and Animator are read from the prefab root only, not from
                // children.
                var characterController = playerObject.GetComponent<CharacterController>();
                World.GetStash<CharacterComponent>().Add(playerEntity).Controller = characterController;
                var animator = playerObject.GetComponent<UnityEngine.Animator>();
                World.GetStash<AnimatorComponent>().Add(playerEntity).Animator = animator;

                World.GetStash<MovementComponent>().Add(playerEntity).MoveVector = Vector2.zero;
                World.GetStash<TransformComponent>().Add(playerEntity).Transform = playerObject.transform;
                // Modifier 1 gives the player full input scale, against 0.5 for spawned enemies.
                World.GetStash<InputMoveComponent>().Add(playerEntity).MoveModifier = 1f;
                World.GetStash<InputLookComponent>().Add(playerEntity);
                World.GetStash<RotationComponent>().Add(playerEntity);

                World.GetStash<JumpComponent>().Add(playerEntity);
                // The player starts with a SilenceComponent whose ExistTime is 0.2.
                World.GetStash<SilenceComponent>().Add(playerEntity, new SilenceComponent(0.2f));
                World.GetStash<PlayerTag>().Add(playerEntity);

                var playerStats = _worldSettings.playerStats;
                // Assigning through the ref returned by Add stores a copy of the settings stats on
                // this entity.
                World.GetStash<StatsComponent>().Add(playerEntity) = playerStats;
                // Health starts full from the same MaxHealth.
                World.GetStash<HealthComponent>().Add(playerEntity) = new HealthComponent
                {
                    Current = playerStats.MaxHealth,
                    Max = playerStats.MaxHealth,
                };

                var entityLink = playerObject.GetComponentInChildren<EntityLink>();
                if (!entityLink)
                    entityLink = playerObject.AddComponent<EntityLink>();
                entityLink.Entity = playerEntity;
                // ScenePortal reacts only to colliders whose EntityLink has Player faction, and
                // spells cast by enemies treat this faction as a valid target.
                entityLink.Faction = EntityFaction.Player;

                // The prefab must contain a PlayerTargetView, or reading its transform fails; the
                // transform gets its own entity so it can be found by PlayerTargetTag alone.
                var targetEntity = World.CreateEntity();
                var targetView = playerObject.GetComponentInChildren<PlayerTargetView>();
                World.GetStash<TransformComponent>().Add(targetEntity).Transform = targetView.transform;
                World.GetStash<PlayerTargetTag>().Add(targetEntity);
            }
        }

        public void Dispose()
        {
        }
    }
}
