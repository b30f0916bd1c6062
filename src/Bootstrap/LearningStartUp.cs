/*
 * Builds the learning scene's gameplay pipeline on the shared default Morpeh world in Awake and
 * takes it apart in OnDestroy. Awake turns on the Gameplay and Special input maps and creates one
 * systems group. It registers a spawn-point initializer and then a fixed chain of per-frame
 * systems: spawning, input, movement and gravity, camera, the letter wheel and word checks, status
 * UI, tutorial, spells, audio, scene change and cleanup. The group is then attached at order 0.
 * OnDestroy resets the time scale, releases input, detaches and disposes the group, and deletes
 * transform and camera entities so the long-lived world does not carry them into the next scene.
 */
using Features.Animator.Systems;
using Features.Audio.Systems;
using Features.Camera.Systems;
using Features.Character.Components;
using Features.Character.Systems;
using Features.Charm.Systems;
using Features.Cleaner.Systems;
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
using Object = System.Object;

namespace Bootstrap
{
    public class LearningStartUp : MonoBehaviour
    {
        private World _world;
        private SystemsGroup _systemsGroup;
        /// <summary>
        /// Supplies every spawn point, prefab, view and settings asset passed into the systems
        /// below.
        /// </summary>
        [SerializeField] private Contexts.LearningContext learningContext;
        private PlayerInputActions _inputActions;
    
        private void Awake()
        {
            _inputActions = new PlayerInputActions();
            _inputActions.Gameplay.Enable();
            _inputActions.Special.Enable();
        
            // World.Default is shared by every start-up component, so entities created here
            // outlive this scene unless OnDestroy removes them.
            _world = World.Default;
            _systemsGroup = _world.CreateSystemsGroup();
        
            // An initializer, not a system: Morpeh calls it once when the group starts, ahead of
            // the per-frame systems added after it.
            _systemsGroup.AddInitializer(new SpawnPointInitSystem(learningContext.spawnPoints));
            _systemsGroup.AddSystem(new PlayerSpawnSystem(learningContext.playerPrefab, learningContext.worldSettingsSo));
            _systemsGroup.AddSystem(new CameraSpawnSystem(learningContext.cameraPrefab));
            // Systems run every frame in the order they are added, so InputSystem runs before the
            // movement, jump, rotation and gravity systems below. Reordering these lines changes
            // which frame's data each of them sees.
            _systemsGroup.AddSystem(new InputSystem(_inputActions));
            _systemsGroup.AddSystem(new GroundCheckSystem());
            _systemsGroup.AddSystem(new MovementSystem(learningContext.worldSettingsSo));
            _systemsGroup.AddSystem(new JumpSystem(learningContext.worldSettingsSo));
            _systemsGroup.AddSystem(new RotationSystem());
            _systemsGroup.AddSystem(new GravitySystem(learningContext.worldSettingsSo));
            _systemsGroup.AddSystem(new CharacterMovementSystem());
            _systemsGroup.AddSystem(new CharacterRotationSystem());
            _systemsGroup.AddSystem(new AnimatorSystem());
            _systemsGroup.AddSystem(new CameraSystem());
            _systemsGroup.AddSystem(new WheelOpenSystem(learningContext.wheelView, learningContext.worldSettingsSo));
            _systemsGroup.AddSystem(new MouseDirectionSystem());
            _systemsGroup.AddSystem(new HighlightUISystem(learningContext.wheelView));
            _systemsGroup.AddSystem(new LetterPickSystem());
            _systemsGroup.AddSystem(new LetterCheckSystem(learningContext.wheelView));
            // Letter picking, letter checking and word checking are added in this order, so within
            // a frame each runs after the one before it.
            _systemsGroup.AddSystem(new CheckWordSystem(learningContext.wheelView, learningContext.worldSettingsSo));
            _systemsGroup.AddSystem(new SilenceStatusSystem(learningContext.silenceStatusView));
            _systemsGroup.AddSystem(new HealthStatusSystem(learningContext.healthBarView));
            _systemsGroup.AddSystem(new TutorialSystem(learningContext.tutorialSequence, learningContext.tutorialView));
            _systemsGroup.AddSystem(new PrepareSpellSystem(learningContext.worldSettingsSo));
            _systemsGroup.AddSystem(new CastSpellSystem(learningContext.worldSettingsSo));
            _systemsGroup.AddSystem(new ApplySilenceSystem(learningContext.worldSettingsSo));
            _systemsGroup.AddSystem(new SpawnSpellSystem(learningContext.spellSettings));
            _systemsGroup.AddSystem(new RemoveSilenceSystem());
            _systemsGroup.AddSystem(new ClearSpellSystem());
            _systemsGroup.AddSystem(new SummonCharmSystem(learningContext.spellParent));
            _systemsGroup.AddSystem(new AudioSystem(learningContext.audioContext, learningContext.audioSettings));
            _systemsGroup.AddSystem(new SceneSystem(learningContext.transitionSettings));
            // Added last, so it runs after every other system in this group each frame.
            _systemsGroup.AddSystem(new CleanerSystem());
            // The group does nothing until it is attached to the world here.
            _world.AddSystemsGroup(order: 0, _systemsGroup);
        }

        private void OnDestroy()
        {
            // Time.timeScale is global and survives scene loads, so it is set back to normal speed
            // before leaving this scene.
            Time.timeScale = 1f;
            
            // The ?. guards let teardown go ahead even if Awake never ran or stopped before
            // setting these fields.
            _inputActions?.Disable();
            _inputActions?.Dispose();

            // The group is detached before it is disposed so the world stops updating it, and it
            // is nulled so a second teardown skips this block.
            if (_systemsGroup != null)
            {
                _world?.RemoveSystemsGroup(_systemsGroup);
                _systemsGroup.Dispose();
                _systemsGroup = null;
            }

            if (_world == null)
                return;

            // Removes every entity carrying a TransformComponent, because the default world
            // persists after the scene's objects are gone.
            foreach (var entity in _world.Filter.With<TransformComponent>().Build())
                _world.RemoveEntity(entity);

            foreach (var entity in _world.Filter.With<CameraTag>().Build())
                _world.RemoveEntity(entity);

            // Commit applies the queued removals now instead of at the world's next update.
            _world.Commit();
        }
    }
}
