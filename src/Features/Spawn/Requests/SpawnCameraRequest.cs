/*
 * A request to spawn a camera at a position, with its rotation held as a Vector3 rather than a
 * Quaternion. IL2CPP runtime checks are off.
 */
using Scellecs.Morpeh;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;

namespace Features.Spawn.Requests
{
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]
    public struct SpawnCameraRequest : IComponent
    {
        public Vector3 Position;
        public Vector3 Rotation;
    }
}
