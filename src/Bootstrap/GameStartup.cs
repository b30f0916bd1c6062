/*
 * Sets up the game's ECS loop at startup and tears it down at the end. Awake enables two input
 * action maps and takes the default Morpeh world. It then adds every gameplay system to one
 * systems group, grouped by stage: spawning, input and AI, movement, visuals, raycast, the spell
 * wheel UI, combat, charms, and then damage, death, scene, cleanup, health UI and audio. Last, it
 * registers that group with the world at order 0. OnDestroy reverses this: it shuts down input,
 * removes and disposes the group, and deletes entities that carry TransformComponent or CameraTag
 * before committing the world.
 */
using Configs;
using Contexts;
using Features.Animator.Systems;
using Features.Audio.Systems;
using Features.Camera.Systems;
using Features.Character.Components;
using Features.Character.Systems;
using Features.Charm.Systems;
using Features.Cleaner.Systems;
using Features.CursorSystem;
using Features.Dungeon.Systems;
using Features.Enemies;
using Features.Health.Systems;
using Features.Input.Systems;
using Features.Jump;
using Features.Movement.Systems;
using Features.Raycast.Systems;
using Features.Rotation.Systems;
using Features.Scene.Systems;
using Features.Spawn.Systems;
using Features.Spells.Systems;
using Features.UI.Systems;
using Features.Wheel.Systems;
using GlobalTags;
using Scellecs.Morpeh;
using UnityEngine;

namespace Bootstrap
{
  public class GameStartup : MonoBehaviour
  {
    private World _world;
    private SystemsGroup _systemsGroup;
    /// <summary>
    /// Every system constructor reads its settings, prefabs or views from this inspector-assigned
    /// context, so Awake fails if it is left empty.
    /// </summary>
    [SerializeField] private GameContext gameContext;
    /// <summary>
    /// One instance is created here and passed to InputSystem, so the maps enabled in Awake are the
    /// same ones that system reads.
    /// </summary>
    private PlayerInputActions _inputActions;

    private void Awake()
    {
      _inputActions = new PlayerInputActions();
      // Both the Gameplay and Special maps are enabled before any system is built, so input is
      // live from the first frame the group runs.
      _inputActions.Gameplay.Enable();
      _inputActions.Special.Enable();

      _world = World.Default;

      _systemsGroup = _world.CreateSystemsGroup();

      _systemsGroup.AddSystem(new CursorInitSystem());

      // The dungeon systems come before the player, camera and enemy spawn systems in the list.
      _systemsGroup.AddSystem(new DungeonSpawnSystem(gameContext.worldSettingsSo, gameContext.dungeonPrefabs, gameContext.memeDatabase));
      _systemsGroup.AddSystem(new DungeonEnemySystem(gameContext.worldSettingsSo));
      _systemsGroup.AddSystem(new PlayerSpawnSystem(gameContext.playerPrefab, gameContext.worldSettingsSo));
      _systemsGroup.AddSystem(new CameraSpawnSystem(gameContext.cameraPrefab));
      _systemsGroup.AddSystem(new EnemySpawnSystem(gameContext.enemyPrefab, gameContext.enemySettingsSo));

      // ... AI Logic
      _systemsGroup.AddSystem(new InputSystem(_inputActions));
      _systemsGroup.AddSystem(new EnemyPerceptionSystem(gameContext.enemySettingsSo));
      _systemsGroup.AddSystem(new EnemyAiSystem(gameContext.enemySettingsSo));
      _systemsGroup.AddSystem(new EnemyInputSystem(gameContext.enemySettingsSo));
      _systemsGroup.AddSystem(new EnemyCastSpellSystem(gameContext.enemySettingsSo, gameContext.worldSettingsSo));

      // --- Movement & Gravity ---
      _systemsGroup.AddSystem(new GroundCheckSystem());
      _systemsGroup.AddSystem(new MovementSystem(gameContext.worldSettingsSo));
      _systemsGroup.AddSystem(new JumpSystem(gameContext.worldSettingsSo));
      _systemsGroup.AddSystem(new RotationSystem());
      _systemsGroup.AddSystem(new GravitySystem(gameContext.worldSettingsSo));

      // --- Visual & Graphical Updates ---
      _systemsGroup.AddSystem(new CharacterMovementSystem());
      _systemsGroup.AddSystem(new CharacterRotationSystem());
      _systemsGroup.AddSystem(new AnimatorSystem());
      _systemsGroup.AddSystem(new CameraSystem());

      // --- Interactions & Pickups ---
      _systemsGroup.AddSystem(new RaycastSystem(gameContext.worldSettingsSo));

      // --- UI: Spell Wheel & Roguelike Buffs ---
      _systemsGroup.AddSystem(new WheelOpenSystem(gameContext.wheelView, gameContext.worldSettingsSo));
      _systemsGroup.AddSystem(new MouseDirectionSystem());
      _systemsGroup.AddSystem(new HighlightUISystem(gameContext.wheelView));
      _systemsGroup.AddSystem(new LetterPickSystem());
      _systemsGroup.AddSystem(new LetterCheckSystem(gameContext.wheelView));
      _systemsGroup.AddSystem(new CheckWordSystem(gameContext.wheelView, gameContext.worldSettingsSo));
      _systemsGroup.AddSystem(new SilenceStatusSystem(gameContext.silenceStatusView));
      _systemsGroup.AddSystem(new PrepareSpellSystem(gameContext.worldSettingsSo));

      // --- Combat & Spell Casting ---
      _systemsGroup.AddSystem(new CastSpellSystem(gameContext.worldSettingsSo));
      _systemsGroup.AddSystem(new ApplySilenceSystem(gameContext.worldSettingsSo));
      _systemsGroup.AddSystem(new SpawnSpellSystem(gameContext.spellSettings));
      _systemsGroup.AddSystem(new RemoveSilenceSystem());
      _systemsGroup.AddSystem(new ClearSpellSystem());

      // --- World Effects & Roguelike Modifiers ---
      _systemsGroup.AddSystem(new SummonCharmSystem(gameContext.spellParent));

      // --- Scene Transitions & Cleanup Systems ---
      _systemsGroup.AddSystem(new ApplyDamageSystem(gameContext.enemySettingsSo));
      _systemsGroup.AddSystem(new DamageFlashSystem(gameContext.enemySettingsSo));
      _systemsGroup.AddSystem(new DeathSystem(gameContext.worldSettingsSo));
      _systemsGroup.AddSystem(new RigidbodyMovementSystem(gameContext.worldSettingsSo));
      _systemsGroup.AddSystem(new SceneSystem(gameContext.transitionSettings));
      _systemsGroup.AddSystem(new CleanerSystem());
      _systemsGroup.AddSystem(new HealthStatusSystem(gameContext.healthBarView));
      _systemsGroup.AddSystem(new AudioSystem(
        gameContext.audioContext,
        gameContext.audioSettingsSo
      ));
      // The group is only attached to the world here, after all systems are added; the 0 is the
      // order key it gets among the world's groups.
      _world.AddSystemsGroup(0, _systemsGroup);
    }


    private void OnDestroy()
    {
      // The null-conditional calls let teardown run even if the input actions were never created.
      _inputActions?.Disable();
      _inputActions?.Dispose();

      if (_systemsGroup != null)
      {
        // The group is taken out of the world before it is disposed, and the field is then nulled
        // so a repeated OnDestroy skips this block.
        _world?.RemoveSystemsGroup(_systemsGroup);
        _systemsGroup.Dispose();
        _systemsGroup = null;
      }

      if (_world == null) return;

      // Entities with a TransformComponent are removed, then camera-tagged entities in a second
      // pass, so both kinds are cleared from the default world.
      var filter = _world.Filter.With<TransformComponent>();
      foreach (var ent in filter.Build())
      {
        _world.RemoveEntity(ent);
      }

      filter = _world.Filter.With<CameraTag>();
      foreach (var ent in filter.Build())
      {
        _world.RemoveEntity(ent);
      }

      // Commit applies the queued entity removals to the world.
      _world.Commit();
    }
  }
}
