/*
 * Builds the lobby scene's pipeline on the shared default world and clears it on destroy. Awake
 * enables the Gameplay and Special input maps, registers a spawn-point initializer, then adds
 * cursor setup, spawning, input, movement, jump, gravity, rotation, animation, camera, audio,
 * scene and cleanup systems in that order at group order 0. It has no wheel, spell, UI or tutorial
 * systems. OnDestroy releases input, detaches and disposes the group, and removes transform and
 * camera entities. Unlike the learning scene, it does not touch Time.timeScale.
 */
using Features.Animator.Systems;
using Features.Audio.Systems;
using Features.Camera.Systems;
using Features.Character.Components;
using Features.Character.Systems;
using Features.Charm.Systems;
using Features.Cleaner.Systems;
using Features.CursorSystem;
using Features.Input.Systems;
using Features.Jump;
using Features.Movement.Systems;
using Features.Rotation.Systems;
using Features.Scene.Systems;
using Features.Spawn.Systems;
using Features.Spells.Systems;
using Features.Tutorial.Systems;
using Features.UI.Systems;
using Features.Wheel.Systems;
using GlobalTags;
using Scellecs.Morpeh;
using UnityEngine;

namespace Bootstrap
{
    public class LobbyStartUp : MonoBehaviour
    {
        private World _world;
        private SystemsGroup _systemsGroup;
        [SerializeField] private Contexts.LobbyContext lobbyContext;
        private PlayerInputActions _inputActions;
    
        private void Awake()
        {
            _inputActions = new PlayerInputActions();
            _inputActions.Gameplay.Enable();
            _inputActions.Special.Enable();
        
            _world = World.Default;
            _systemsGroup = _world.CreateSystemsGroup();
        
            _systemsGroup.AddInitializer(new SpawnPointInitSystem(lobbyContext.spawnPoints));
            // CursorInitSystem is added with AddSystem rather than AddInitializer, so Morpeh runs
            // it each frame along with the other systems.
            _systemsGroup.AddSystem(new CursorInitSystem());
            _systemsGroup.AddSystem(new PlayerSpawnSystem(lobbyContext.playerPrefab, lobbyContext.worldSettingsSo));
            _systemsGroup.AddSystem(new CameraSpawnSystem(lobbyContext.cameraPrefab));
            _systemsGroup.AddSystem(new InputSystem(_inputActions));
            _systemsGroup.AddSystem(new GroundCheckSystem());
            _systemsGroup.AddSystem(new MovementSystem(lobbyContext.worldSettingsSo));
            _systemsGroup.AddSystem(new JumpSystem(lobbyContext.worldSettingsSo));
            _systemsGroup.AddSystem(new RotationSystem());
            _systemsGroup.AddSystem(new GravitySystem(lobbyContext.worldSettingsSo));
            _systemsGroup.AddSystem(new CharacterMovementSystem());
            _systemsGroup.AddSystem(new CharacterRotationSystem());
            _systemsGroup.AddSystem(new AnimatorSystem());
            _systemsGroup.AddSystem(new CameraSystem());
            // Audio, scene and cleanup come after the camera, so they see this frame's movement
            // and camera results.
            _systemsGroup.AddSystem(new AudioSystem(lobbyContext.audioContext, lobbyContext.audioSettings));
            _systemsGroup.AddSystem(new SceneSystem(lobbyContext.transitionSettings));
            _systemsGroup.AddSystem(new CleanerSystem());
            _world.AddSystemsGroup(order: 0, _systemsGroup);
        }

        private void OnDestroy()
        {
            // The null-conditional calls keep teardown from failing if Awake did not get far
            // enough to create the input actions.
            _inputActions?.Disable();
            _inputActions?.Dispose();

            // Detaching comes before Dispose so the world never updates a disposed group.
            if (_systemsGroup != null)
            {
                _world?.RemoveSystemsGroup(_systemsGroup);
                _systemsGroup.Dispose();
                _systemsGroup = null;
            }

            if (_world == null)
                return;

            // The default world outlives the scene, so spawned player and camera entities must be
            // deleted here. Otherwise the next scene would find them still present.
            foreach (var entity in _world.Filter.With<TransformComponent>().Build())
                _world.RemoveEntity(entity);

            foreach (var entity in _world.Filter.With<CameraTag>().Build())
                _world.RemoveEntity(entity);

            // Flushes the removals immediately.
            _world.Commit();
        }
    }
}
