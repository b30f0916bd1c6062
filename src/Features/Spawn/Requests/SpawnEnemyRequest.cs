/*
 * A request to spawn an enemy at a position with a Vector3 rotation.
 */
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Spawn.Requests
{
    public struct SpawnEnemyRequest : IComponent
    {
        public Vector3 Position;
        public Vector3 Rotation;
    }
}
