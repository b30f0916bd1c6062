/*
 * Groups enemy tuning into perception, patrol, combat, rotation and hit-feedback values.
 */
using UnityEngine;
using Features.Stats.Components;

namespace Configs
{
  [CreateAssetMenu(fileName = "EnemySettings", menuName = "Configs/EnemySettings")]
  public class EnemySettingsSo : ScriptableObject
  {
    [Header("Perception")]
    public float viewDistance = 15f;
    public LayerMask obstacleMask;
    public StatsComponent enemyStats;

    [Header("Patrol (Passive)")]
    public float patrolRadius = 6f;
    /// <summary>
    /// The min and max pairs here and below are stored as separate bounds, and nothing in this
    /// asset checks that min is not above max.
    /// </summary>
    public float minIdleTime = 2f;
    public float maxIdleTime = 5f;

    [Header("Combat (Mage Behavior)")]
    public float preferredMinDistance = 6f;
    public float preferredMaxDistance = 10f;
    public float strafeInterval = 2f;
    public float searchTimeAtLastKnownPos = 3f;

    [Header("Rotation")]
    public float rotationSpeed = 8f;
    public float minStrafeTime = 1f;
    public float maxStrafeTime = 3f;
    public float castMoveSlowdown = 0.25f;
    public float attackCooldown = 1f;
    public float castTime =0.5f;

    [Header("Feedback")]
    public float flashDuration = 0.2f;
    public float flashInterval = 0.05f;
  }

}
