/*
 * Movement state: a modifier, the requested move vector, and the current local and world-space
 * move directions, held as 3D vectors unlike the 2D input. IL2CPP runtime checks are off.
 */
using Scellecs.Morpeh;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;

namespace Features.Movement.Components
{
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]
    public struct MovementComponent : IComponent
    {
        public float MoveModifier;
        public Vector3 MoveVector;
        public Vector3 CurrentMoveDirection;
        public Vector3 CurrentWorldMoveDirection;
    }
}
