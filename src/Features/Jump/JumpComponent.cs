/*
 * Jump state: coyote and jump-buffer timers and a flag recording whether the entity has jumped.
 * IL2CPP null, bounds and divide-by-zero checks are disabled for this type.
 */
using Scellecs.Morpeh;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;

namespace Features.Jump
{
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]
    public struct JumpComponent : IComponent
    {
        public float CoyoteTimer;          
        public float JumpBufferTimer; 
        public bool HasJumped;
    }
}
