/*
 * AI state for one enemy. EnemyState covers four modes: idle and moving patrol, investigating the
 * player's last known position, and combat. The fields are grouped by the mode they serve: patrol
 * home and target with an idle timer, awareness of the last seen position with a search timer and
 * line of sight, attack and cast timing, and a strafe direction and timer.
 */
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Enemies
{
    public enum EnemyState
    {
        PatrolIdle,
        PatrolMove,
        InvestigateLastKnown,
        Combat
    }

    public struct EnemyAiComponent : IComponent
    {
        /// <summary>
        /// A freshly added component holds the enum's zero value, PatrolIdle.
        /// </summary>
        public EnemyState State;

        // Patrol
        public Vector3 HomePosition;
        public Vector3 PatrolTarget;
        public float IdleTimer;

        // Awareness
        public Vector3 LastKnownPlayerPosition;
        public float SearchTimer;
        public bool HasLineOfSight;

        // Combat
        public float AttackCooldown;
        public float CastTimer;
        public bool IsCasting;

        // Strafe (used in combat)
        public float StrafeDirection; // 1 = right, -1 = left
        public float StrafeTimer;
    }
}
