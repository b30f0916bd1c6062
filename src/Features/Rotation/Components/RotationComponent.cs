/*
 * A component storing an entity's yaw and pitch angles. IL2CPP null, array-bounds and
 * divide-by-zero checks are disabled for it.
 */
using Scellecs.Morpeh;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;

namespace Features.Rotation.Components
{
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]
    public struct RotationComponent : IComponent
    {
        public float Yaw;
        public float Pitch;
    }
}
