/*
 * Builds the main menu's pipeline on the shared default world and clears it on destroy. Awake
 * enables the UI and Special input maps instead of Gameplay and makes sure save data is
 * initialized before any system is built. It registers a camera animation-target initializer, then
 * adds cursor setup, camera spawning, raycast input, rotation and hit testing, audio, starting and
 * idle camera animations, the camera system and scene change. Teardown follows the same steps as
 * the other start-up scripts.
 */
using Features.Audio.Systems;
using Features.Camera.Systems;
using Features.CameraAnimation.Systems;
using Features.Character.Components;
using Features.CursorSystem;
using Features.Raycast.Systems;
using Features.Saves;
using Features.Scene.Systems;
using Features.Spawn.Systems;
using GlobalTags;
using Scellecs.Morpeh;
using UnityEngine;

namespace Bootstrap
{
    public class MainMenuStartUp : MonoBehaviour
    {
        private World _world;
        private SystemsGroup _systemsGroup;
        [SerializeField] private Contexts.MainMenuContext mainMenuContext;
        private PlayerInputActions _inputActions;
    
        private void Awake()
        {
            _inputActions = new PlayerInputActions();
            // The menu reads input through the UI map, not Gameplay, and hands it to
            // RaycastInputSystem below.
            _inputActions.UI.Enable();
            _inputActions.Special.Enable();
            
            // Runs before the systems group is created, so saves are initialized before any system
            // constructor runs.
            Saves.EnsureInitialized();
            
            _world = World.Default;
            _systemsGroup = _world.CreateSystemsGroup();
        
            _systemsGroup.AddInitializer(new AnimationTargetInitSystem(mainMenuContext.cameraTarget, mainMenuContext.worldSettingsSo));
            _systemsGroup.AddSystem(new CursorInitSystem());
            _systemsGroup.AddSystem(new CameraSpawnSystem(mainMenuContext.cameraPrefab));
            // Raycast input, rotation and hit testing run in this order each frame, so each stage
            // works on the previous stage's output from the same frame.
            _systemsGroup.AddSystem(new RaycastInputSystem(_inputActions));
            _systemsGroup.AddSystem(new RaycastRotationSystem(mainMenuContext.worldSettingsSo));
            _systemsGroup.AddSystem(new RaycastSystem(mainMenuContext.worldSettingsSo));
            _systemsGroup.AddSystem(new AudioSystem(mainMenuContext.audioContext, mainMenuContext.audioSettings));
            _systemsGroup.AddSystem(new StartingAnimationSystem(mainMenuContext.worldSettingsSo));
            _systemsGroup.AddSystem(new IdleAnimationSystem());
            _systemsGroup.AddSystem(new CameraSystem());
            _systemsGroup.AddSystem(new SceneSystem(mainMenuContext.transitionSettings));
            _world.AddSystemsGroup(order: 0, _systemsGroup);
        }

        private void OnDestroy()
        {
            _inputActions?.Disable();
            _inputActions?.Dispose();

            if (_systemsGroup != null)
            {
                _world?.RemoveSystemsGroup(_systemsGroup);
                _systemsGroup.Dispose();
                _systemsGroup = null;
            }

            if (_world == null)
                return;

            foreach (var entity in _world.Filter.With<TransformComponent>().Build())
                _world.RemoveEntity(entity);

            foreach (var entity in _world.Filter.With<CameraTag>().Build())
                _world.RemoveEntity(entity);

            _world.Commit();
        }
    }
}
