/*
 * Turns each enemy's AI state into InputMoveComponent and InputLookComponent values. Idle enemies
 * get zero input. Patrolling and investigating enemies walk forward while turning toward the next
 * NavMesh corner, advancing the waypoint index as corners are reached. Enemies in Combat turn
 * toward the last known player position and strafe, moving in or out to stay within a preferred
 * distance band. The waypoint index advanced here is what EnemyAiSystem checks to decide a route
 * is finished, and the strafe direction shares state with EnemyPerceptionSystem, which seeds it on
 * first sight.
 */
using Configs;
using Features.Character.Components;
using Features.Input.Components;
using GlobalTags;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Enemies
{
    /// <summary>
    /// Interprets EnemyAiComponent state into native player input commands for CharacterControllerView.
    /// Drives movement and strafing for Mage enemies using continuous slide/walk states.
    /// </summary>
    public class EnemyInputSystem : ISystem
    {
        public World World { get; set; }

        private Filter _filter;
        private Stash<EnemyAiComponent> _aiStash;
        private Stash<InputMoveComponent> _inputMoveStash;
        private Stash<InputLookComponent> _inputLookStash;
        private Stash<TransformComponent> _transformStash;

        private readonly EnemySettingsSo _settings;
        /// <summary>
        /// Routes written by EnemyAiSystem; this system only advances their waypoint index.
        /// </summary>
        private Stash<EnemyPathComponent> _pathStash;
        

        public EnemyInputSystem(EnemySettingsSo settings)
        {
            _settings = settings;
        }

        public void OnAwake()
        {
            _filter = World.Filter
                .With<EnemyTag>()
                .With<EnemyAiComponent>()
                .With<EnemyPathComponent>()
                .With<InputMoveComponent>()
                .With<InputLookComponent>()
                .With<TransformComponent>()
                .Build();

            _aiStash = World.GetStash<EnemyAiComponent>();
            _inputMoveStash = World.GetStash<InputMoveComponent>();
            _inputLookStash = World.GetStash<InputLookComponent>();
            _pathStash = World.GetStash<EnemyPathComponent>();
            _transformStash = World.GetStash<TransformComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var ai = ref _aiStash.Get(entity);
                ref var path = ref _pathStash.Get(entity);
                ref var inputMove = ref _inputMoveStash.Get(entity);
                ref var inputLook = ref _inputLookStash.Get(entity);
                var transform = _transformStash.Get(entity).Transform;

                switch (ai.State)
                {
                    case EnemyState.PatrolIdle:
                        inputMove.MoveVector = Vector2.zero;
                        // Zero look input also stops any turning left over from the previous
                        // state.
                        inputLook.LookVector = Vector2.zero;
                        break;

                    case EnemyState.PatrolMove:
                    case EnemyState.InvestigateLastKnown:
                        MoveAlongPath(transform, ref path, ref inputMove, ref inputLook, deltaTime);
                        break;

                    case EnemyState.Combat:
                        HandleMageCombatInput(transform, ref ai, ref inputMove, ref inputLook, deltaTime);
                        break;
                }
            }
        }

        /// <summary>
        /// The loop skips every waypoint already within 0.5 units in one frame. If two consecutive
        /// corners are that close, the index advances by two and steering aims at the third. The
        /// advanced index is written back through the ref.
        /// </summary>
        private static void MoveAlongPath(Transform transform, ref EnemyPathComponent pathComp, ref InputMoveComponent inputMove, ref InputLookComponent inputLook, float deltaTime)
        {
            Vector3 dir;

            while (true)
            {
                // Zero input is also the result once the last waypoint is passed, which
                // EnemyAiSystem treats as arrival.
                if (!pathComp.HasPath || pathComp.CurrentWaypointIndex >= pathComp.WaypointsCount)
                {
                    inputMove.MoveVector = Vector2.zero;
                    inputLook.LookVector = Vector2.zero;
                    return;
                }

                var targetPos = pathComp.Waypoints[pathComp.CurrentWaypointIndex];
                dir = targetPos - transform.position;
                // Height is dropped so slopes and step offsets do not block the arrival check.
                dir.y = 0;
                Debug.DrawLine(transform.position, targetPos, Color.green);

                // Check if reached current waypoint
                if (!(dir.sqrMagnitude < 0.25f)) // 0.5m radius
                    break;

                pathComp.CurrentWaypointIndex++;
            }

            // Seek forward input
            inputMove.MoveVector = new Vector2(0f, 1f);
            // Path following always uses modifier 0.5, the same value Combat uses when not
            // casting.
            inputMove.MoveModifier = 0.5f;

            // Look towards waypoint to enable forward/backward strafe parsing in CharacterControllerView
            var targetAngle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
            // DeltaAngle gives the signed shortest turn in the range -180 to 180 degrees from the
            // current heading.
            var deltaAngle = Mathf.DeltaAngle(transform.eulerAngles.y, targetAngle);
            // Turn input grows with the remaining angle and shrinks with frame time. A 30 degree
            // gap at deltaTime 0.02 gives 30 / 0.3 = 100.
            inputLook.LookVector = new Vector2(deltaAngle / (15f * deltaTime), 0f);
        }

        /// <summary>
        /// Faces the last known player position and builds a strafe input whose forward part holds
        /// the enemy between preferredMinDistance and preferredMaxDistance. Movement is slowed
        /// while a cast is in progress.
        /// </summary>
        private void HandleMageCombatInput(Transform transform, ref EnemyAiComponent ai, ref InputMoveComponent inputMove, ref InputLookComponent inputLook, float deltaTime)
        {
            var dirToTarget = ai.LastKnownPlayerPosition - transform.position;
            dirToTarget.y = 0;
            // The distance is measured on the horizontal plane only, because y was zeroed above.
            var distToTarget = dirToTarget.magnitude;

            // 1. Rotate body to face target for spell accuracy
            if (dirToTarget.sqrMagnitude > 0.01f)
            {
                var targetAngle = Mathf.Atan2(dirToTarget.x, dirToTarget.z) * Mathf.Rad2Deg;
                var deltaAngle = Mathf.DeltaAngle(transform.eulerAngles.y, targetAngle);
                inputLook.LookVector = new Vector2(deltaAngle / (15f * deltaTime), 0f);
            }
            else
            {
                inputLook.LookVector = Vector2.zero;
            }

            // 2. Decide strafe side timer
            ai.StrafeTimer -= deltaTime;
            // When the timer expires, the side is re-rolled as -1 or 1 with equal odds and held
            // for a random time between minStrafeTime and maxStrafeTime.
            if (ai.StrafeTimer <= 0f)
            {
                ai.StrafeDirection = Random.value < 0.5f ? -1f : 1f;
                ai.StrafeTimer = Random.Range(_settings.minStrafeTime, _settings.maxStrafeTime);
            }

            // 3. Distance & strafe input
            float moveForward = 0f;
            // Inside the preferred band the enemy strafes sideways at full strength with no
            // forward or backward part.
            var moveRight = ai.StrafeDirection;

            // Example: with preferredMaxDistance 10 and a distance of 14, the input is (±0.3, 1),
            // length about 1.04, which the check below normalizes.
            if (distToTarget > _settings.preferredMaxDistance)
            {
                moveForward = 1f; // Advance to cast zone
                moveRight *= 0.3f; // Slight sideways seek drift
            }
            else if (distToTarget < _settings.preferredMinDistance)
            {
                moveForward = -1f; // Resist forward movement / back away
                moveRight *= 0.3f; // Slight sideways drift
            }

            var rawInput = new Vector2(moveRight, moveForward);
            // Only inputs longer than 1 are scaled down; a pure strafe (±1, 0) passes unchanged.
            if (rawInput.sqrMagnitude > 1f) rawInput.Normalize();

            // 4. Apply attack movement slowdown if currently casting
            inputMove.MoveModifier = ai.IsCasting ? _settings.castMoveSlowdown : 0.5f;

            inputMove.MoveVector = rawInput;
        }

        public void Dispose()
        {
        }
    }
}
