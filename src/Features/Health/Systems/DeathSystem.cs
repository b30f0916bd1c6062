/*
 * Handles entities tagged dead. For the player it creates a scene transition request using the
 * death scene and transition type from world settings. For any other entity it destroys the
 * GameObject behind its transform. In both cases the entity is then removed from the world.
 */
using Configs;
using Features.Character.Components;
using Features.Scene.Requests;
using GlobalTags;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Health.Systems
{
    public class DeathSystem : ISystem
    {
        private readonly WorldSettingsSo _settings;
        public World World { get; set; }

        private Filter _filter;
        private Stash<TransformComponent> _transformStash;
        private Stash<PlayerTag> _playerTagStash;
        private Stash<SceneTransitionRequest> _sceneStash;

        public DeathSystem( WorldSettingsSo settings)
        {
            _settings = settings;
        }
        
        public void OnAwake()
        {
            _filter = World.Filter
                .With<DeadTag>()
                .With<TransformComponent>()
                .Build();
            
            _transformStash = World.GetStash<TransformComponent>();
            _playerTagStash = World.GetStash<PlayerTag>();
            _sceneStash = World.GetStash<SceneTransitionRequest>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                if (_playerTagStash.Has(entity))
                {
                    var sceneRequest = World.CreateEntity();
                    ref var transition = ref _sceneStash.Add(sceneRequest);
                    transition.SceneName = _settings.deathSceneName;
                    transition.TransitionType = _settings.deathTransition;
                }
                else
                {
                    var transform = _transformStash.Get(entity).Transform;
                    // If the transform is already destroyed, the destroy call is skipped.
                    if (transform)
                        Object.Destroy(transform.gameObject);
                }
                
                // Removing the entity takes it out of the filter, so each death produces exactly
                // one transition request or destroy call.
                World.RemoveEntity(entity);
            }
        }

        public void Dispose()
        {
        }
    }
}
