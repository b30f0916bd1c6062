/*
 * Spawns the camera rig from a request. OnAwake queues one request at the origin with zero
 * rotation, and OnUpdate consumes each request: it instantiates the prefab, deletes the request
 * entity, then creates one entity holding the Cinemachine and Unity cameras with a rotation
 * component and camera tag, and a second entity for the camera target's transform, which the
 * Cinemachine camera is set to follow.
 */
using Features.Camera.Components;
using Features.Camera.Views;
using Features.Character.Components;
using Features.Cinemachine;
using Features.Rotation.Components;
using Features.Spawn.Requests;
using GlobalTags;
using Scellecs.Morpeh;
using Unity.Cinemachine;
using UnityEngine;

namespace Features.Spawn.Systems
{
    public class CameraSpawnSystem : ISystem
    {
        public World World { get; set; }

        private Filter _filter;
        private Stash<SpawnCameraRequest> _spawnCameraStash;
        private readonly GameObject _cameraPrefab;

        public CameraSpawnSystem(GameObject cameraPrefab)
        {
            _cameraPrefab = cameraPrefab;
        }

        public void OnAwake()
        {
            _filter = World.Filter.With<SpawnCameraRequest>().Build();
            _spawnCameraStash = World.GetStash<SpawnCameraRequest>();
            // Queued here so the camera is spawned on the first update without any other system
            // asking for it.
            var spawnCameraRequestEntity = World.CreateEntity();
            ref var spawnCameraRequest = ref _spawnCameraStash.Add(spawnCameraRequestEntity);

            spawnCameraRequest.Position = new Vector3(0, 0, 0);
            spawnCameraRequest.Rotation = new Vector3(0, 0, 0);
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var request = ref _spawnCameraStash.Get(entity);

                // Position and rotation are read here, before the request entity is removed below.
                var cameraObj = Object.Instantiate(_cameraPrefab, request.Position, Quaternion.Euler(request.Rotation));


                World.RemoveEntity(entity);


                var cameraEntity = World.CreateEntity();
                // The prefab is expected to hold a CinemachineCamera, a Camera and a
                // CameraTargetView on itself or its children; each lookup takes the first one
                // found.
                var mainCamera = cameraObj.GetComponentInChildren<CinemachineCamera>();
                World.GetStash<CinemachineComponent>().Add(cameraEntity).Camera = mainCamera;
                var camera = cameraObj.GetComponentInChildren<UnityEngine.Camera>();
                World.GetStash<CameraComponent>().Add(cameraEntity).Camera = camera;
                World.GetStash<RotationComponent>().Add(cameraEntity);
                World.GetStash<CameraTag>().Add(cameraEntity);

                var cameraTargetEntity = World.CreateEntity();
                var cameraTarget = cameraObj.GetComponentInChildren<CameraTargetView>();
                World.GetStash<TransformComponent>().Add(cameraTargetEntity).Transform = cameraTarget.transform;
                World.GetStash<CameraTargetTag>().Add(cameraTargetEntity);

                mainCamera.Follow = cameraTarget.transform;
            }
        }

        public void Dispose()
        {
        }
    }
}
