/*
 * Advances each enemy's patrol and investigate states every frame and writes NavMesh routes into
 * its path component, which EnemyInputSystem then follows. Idle enemies count down a timer, pick a
 * random NavMesh point near home and start moving. Moving enemies go back to idle on arrival or
 * when the route is missing or used up. Investigating enemies re-plan toward the last known player
 * position every half second and fall back to idle once a search timer runs out near it. Entry
 * into Combat and investigation happens in EnemyPerceptionSystem; here Combat only clears the
 * route.
 */
using Configs;
using Features.Character.Components;
using GlobalTags;
using Scellecs.Morpeh;
using UnityEngine;
using UnityEngine.AI;

namespace Features.Enemies
{
    /// <summary>
    /// State machine for enemies using NavMesh pathfinding.
    /// Drives the AI state between Patrol, Searching, and Combat.
    /// </summary>
    public class EnemyAiSystem : ISystem
    {
        public World World { get; set; }

        private Filter _filter;
        private Stash<EnemyAiComponent> _aiStash;
        private Stash<EnemyPathComponent> _pathStash;
        private Stash<TransformComponent> _transformStash;

        private readonly EnemySettingsSo _settings;
        /// <summary>
        /// One NavMeshPath is reused for every query, so its corners are copied into the enemy's
        /// own buffer right after each calculation, before the next enemy overwrites it.
        /// </summary>
        private NavMeshPath _pathCache;

        public EnemyAiSystem(EnemySettingsSo settings)
        {
            _settings = settings;
        }

        public void OnAwake()
        {
            _filter = World.Filter
                .With<EnemyTag>()
                .With<EnemyAiComponent>()
                .With<EnemyPathComponent>()
                .With<TransformComponent>()
                .Build();

            _aiStash = World.GetStash<EnemyAiComponent>();
            _pathStash = World.GetStash<EnemyPathComponent>();
            _transformStash = World.GetStash<TransformComponent>();
            _pathCache = new NavMeshPath();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var ai = ref _aiStash.Get(entity);
                ref var path = ref _pathStash.Get(entity);
                var currentPos = _transformStash.Get(entity).Transform.position;

                switch (ai.State)
                {
                    case EnemyState.PatrolIdle:
                        ai.IdleTimer -= deltaTime;
                        if (ai.IdleTimer <= 0f)
                        {
                            ai.PatrolTarget = PickPatrolPoint(ai.HomePosition, _settings.patrolRadius);
                            CalculatePath(currentPos, ai.PatrolTarget, ref path);
                            ai.State = EnemyState.PatrolMove;
                        }
                        break;

                    case EnemyState.PatrolMove:
                        // Arrival is within 0.8 units of the target, or when EnemyInputSystem has
                        // advanced the waypoint index past the last corner, or when planning
                        // failed.
                        if (Vector3.Distance(currentPos, ai.PatrolTarget) <= 0.8f || !path.HasPath || path.CurrentWaypointIndex >= path.WaypointsCount)
                        {
                            ai.IdleTimer = Random.Range(_settings.minIdleTime, _settings.maxIdleTime);
                            ai.State = EnemyState.PatrolIdle;
                            // Clearing HasPath makes EnemyInputSystem output zero movement while
                            // idling.
                            path.HasPath = false;
                        }
                        break;

                    case EnemyState.InvestigateLastKnown:
                        // If the timer is already at or below zero on entering this state, the
                        // path is planned that same frame; after that it is re-planned every 0.5 s
                        // so the route follows updates to LastKnownPlayerPosition.
                        path.PathRecalculateTimer -= deltaTime;
                        if (path.PathRecalculateTimer <= 0f)
                        {
                            CalculatePath(currentPos, ai.LastKnownPlayerPosition, ref path);
                            path.PathRecalculateTimer = 0.5f;
                        }

                        // The search timer only runs while the enemy stands within 1.2 units of
                        // the spot or cannot reach it; for example, with searchTimeAtLastKnownPos
                        // at 3 it lingers about 3 s there before patrolling again.
                        if (Vector3.Distance(currentPos, ai.LastKnownPlayerPosition) <= 1.2f || !path.HasPath)
                        {
                            ai.SearchTimer -= deltaTime;
                            if (ai.SearchTimer <= 0f)
                            {
                                ai.State = EnemyState.PatrolIdle;
                                // Using minIdleTime means the first patrol move after a search
                                // waits the shortest configured idle.
                                ai.IdleTimer = _settings.minIdleTime;
                            }
                        }
                        break;

                    case EnemyState.Combat:
                        path.HasPath = false; // We do not chase for mages
                        break;
                }
            }
        }

        /// <summary>
        /// Fills pathComp with the corners of a NavMesh route from start to target and resets
        /// following to the first corner after the start. On failure only HasPath is cleared; old
        /// waypoints stay in the buffer but are ignored.
        /// </summary>
        private void CalculatePath(Vector3 start, Vector3 target, ref EnemyPathComponent pathComp)
        {
            if (NavMesh.CalculatePath(start, target, NavMesh.AllAreas, _pathCache))
            {
                // The buffer only grows: with 8 slots and a 5-corner path the array is reused and
                // WaypointsCount = 5 marks how many entries are valid.
                if (pathComp.Waypoints == null || pathComp.Waypoints.Length < _pathCache.corners.Length)
                    pathComp.Waypoints = new Vector3[_pathCache.corners.Length];

                _pathCache.GetCornersNonAlloc(pathComp.Waypoints);
                pathComp.WaypointsCount = _pathCache.corners.Length;
                pathComp.CurrentWaypointIndex = 1; // Index 0 is the starting position
                // A single corner means the start is already the destination, so there is nothing
                // to follow.
                pathComp.HasPath = pathComp.WaypointsCount > 1;
            }
            else
            {
                pathComp.HasPath = false;
            }
        }

        /// <summary>
        /// Picks a random point inside a sphere of the given radius around center and snaps it to
        /// the nearest NavMesh position within 2 units. If no NavMesh is that close, it returns
        /// center, so patrol then heads home.
        /// </summary>
        private Vector3 PickPatrolPoint(Vector3 center, float radius)
        {
            var randomDir = Random.insideUnitSphere * radius + center;
            if (NavMesh.SamplePosition(randomDir, out var hit, 2.0f, NavMesh.AllAreas))
            {
                return hit.position;
            }
            return center;
        }

        public void Dispose()
        {
        }
    }
}
