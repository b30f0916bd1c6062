/*
 * Each update, copies the world position and rotation of the first player-target entity onto every
 * camera-target entity, so those camera rigs follow it. If there is no player target, camera
 * targets are left where they are.
 */
using GlobalTags;
using Features.Character.Components;
using Scellecs.Morpeh;

namespace Features.Camera.Systems
{
    public class CameraSystem : ISystem
    {
        public World World { get; set; }

        private Filter _playerTargetFilter;
        private Filter _cameraTargetFilter;

        private Stash<TransformComponent> _transformStash;


        public void OnAwake()
        {
            _playerTargetFilter = World.Filter
                .With<TransformComponent>()
                .With<PlayerTargetTag>()
                .Build();

            _cameraTargetFilter = World.Filter
                .With<TransformComponent>()
                .With<CameraTargetTag>()
                .Build();

            _transformStash = World.GetStash<TransformComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            bool hasData = false;
            UnityEngine.Vector3 pos = UnityEngine.Vector3.zero;
            var rot = UnityEngine.Quaternion.identity;

            foreach (var ent in _playerTargetFilter)
            {
                ref var transfComp = ref _transformStash.Get(ent);
                pos = transfComp.Transform.position;
                rot = transfComp.Transform.rotation;
                hasData = true;
                // Stops at the first match. With several player targets, filter order decides
                // which one is copied.
                break; 
            }

            if (!hasData) return;

            foreach (var ent in _cameraTargetFilter)
            {
                ref var copyTransf = ref _transformStash.Get(ent);
                copyTransf.Transform.position = pos;
                copyTransf.Transform.rotation = rot;
            }
        }

        public void Dispose() { }
    }
}
