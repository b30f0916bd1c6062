/*
 * Path-following state: a waypoint array, the current index into it, a separate count, a has-path
 * flag and a recalculation timer.
 */
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Enemies
{
    public struct EnemyPathComponent : IComponent
    {
        public Vector3[] Waypoints;
        public int CurrentWaypointIndex;
        /// <summary>
        /// Kept separate from Waypoints.Length, so the array can be longer than the number of
        /// waypoints in use.
        /// </summary>
        public int WaypointsCount;
        public bool HasPath;
        public float PathRecalculateTimer;
    }
}
