/*
 * Central world tuning asset covering player stats and movement, mouse input, dungeon generation,
 * enemy spawning, room sizes, animation, the main menu camera, the spell wheel, spell spawn
 * offsets, scene names and the death flow.
 */
using Features.Stats.Components;
using UnityEngine;

namespace Configs
{
  [CreateAssetMenu(fileName = "WorldSettings", menuName = "Configs/WorldSettings")]
  public class WorldSettingsSo : ScriptableObject
  {
    public float startingForwardDistance;
    public float startingBackwardDistance;
    public StatsComponent playerStats;


    [Header("Movement Settings")]
    public float speed = 10f;
    public float tiltSpeed = 20f;
    public float airTiltSpeed = 5f;
    public float acceleration = 50f;
    public float airAcceleration = 10f;
    public float gravity = 25f;
    public float fallMultiplier = 1.4f;
    public float maxJumpHeight = 3f;
    public float coyoteTime = 0.15f;
    public float jumpBufferTime = 0.15f;

    [Header("Mouse Settings")]
    public float mouseHorizontalSensitivity = 20f;
    public float mouseVerticalSensitivity = 20f;

    [Header("Dungeon")]
    public int maxGridSize = 11;
    public int minTileAmount = 40;
    public int maxTileAmount = 50;
    public int corridorLength = 5;
    /// <summary>
    /// tileSize is an integer in world units, separate from the room dimension vectors below.
    /// </summary>
    public int tileSize = 10;

    /// <summary>
    /// These probabilities are limited to 0–1 in the inspector, so a value of 1 makes the event
    /// certain and 0 rules it out.
    /// </summary>
    [Range(0, 1)] public float turnChance = 0.3f;
    [Range(0, 1)] public float bridgeChance = 0.4f;

    public bool enableRoomMerging = true;
    /// <summary>
    /// The merge chances are separate probabilities for 2x2 and 3x1 room merges, and
    /// enableRoomMerging is the switch for merging.
    /// </summary>
    [Range(0, 1)] public float merge2X2Chance = 0.9f;
    [Range(0, 1)] public float merge3X1Chance = 0.7f;
    [Range(0, 1)] public float safeTileChance = 0.3f;

    [Header("Enemy Spawn Settings")]
    public int enemiesPerCell = 2;
    public float enemySpawnHeight = 1.1f;
    [Tooltip("Отступ от стен комнаты в метрах")] public float enemyWallPadding = 2.5f;
    
    [Header("Room Dimensions (Width X, Length Z)")]
    public Vector2 room1X1Dimensions = new Vector2(20, 20);
    public Vector2 room2X2Dimensions = new Vector2(45, 45);
    public Vector2 room3X1Dimensions = new Vector2(70, 20);
    public Vector2 room1X3Dimensions = new Vector2(20, 70);

    [Header("Animation Settings")]
    public float idleAmplitude = 20;
    public float idleDuration = 2f;

    [Header("MainMenu Settings")]
    public float mainMenuSensitivity = 0.1f;
    /// <summary>
    /// Yaw and pitch are stored as two-component ranges, both defaulting to 0 and 90.
    /// </summary>
    public Vector2 yaw = new Vector2(0, 90);
    public Vector2 pitch = new Vector2(0, 90);

    [Header("Wheel Settings")]
    public int wordLength = 4;
    public float wheelSilenceTime = 4f;
    public float silenceTime = 3f;
    
    [Header("Spell Spawn")]
    public Vector3 playerSpellSpawnOffset = new Vector3(0, 1f, 0);
    public Vector3 enemySpellSpawnOffset = new Vector3(0, 1.2f, 0);

    [Header("Scenes")]
    public string menuSceneName = "MainMenuEdited";
    public string lobbySceneName = "Lobby";
    public string dungeonSceneName = "DungeonTest";
    public string learningSceneName = "Learning";

    [Header("Death")]
    public string deathSceneName = "Lobby";
    public TransitionType deathTransition = TransitionType.Fade;
  }
}
