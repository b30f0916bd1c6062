/*
 * Handles scene-change requests: for each entity carrying a SceneTransitionRequest it stores the
 * requested spawn id in save data, starts a scene transition using the settings for the requested
 * transition type, and removes the request.
 */
using Configs;
using Features.Scene.Requests;
using Features.Saves;
using EasyTransition;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Scene.Systems
{
    public class SceneSystem : ISystem
    {
        public World World { get; set; }

        private Filter _filter;
        private readonly TransitionsSettings _transitionsSettings;
        private Stash<SceneTransitionRequest> _sceneTransitionStash;

        public SceneSystem(TransitionsSettings transitionsSettings)
        {
            _transitionsSettings = transitionsSettings;
        }

        public void OnAwake()
        {
            _filter = World.Filter.With<SceneTransitionRequest>().Build();
            _sceneTransitionStash = World.GetStash<SceneTransitionRequest>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var request = ref _sceneTransitionStash.Get(entity);

                Saves.Saves.EnsureInitialized();
                // Kept in static save data so it outlives the scene change; SpawnPointInitSystem
                // reads and clears it in the next scene. Nothing is written to disk here.
                Saves.Saves.Data.nextSpawnId = request.SpawnPointId;

                TransitionManager.Instance().Transition(
                    request.SceneName,
                    _transitionsSettings.Get(request.TransitionType),
                    0
                );

                // Removing the component means each request starts only one transition.
                _sceneTransitionStash.Remove(entity);
            }
        }

        public void Dispose()
        {
        }
    }
}
