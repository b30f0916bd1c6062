/*
 * A component holding the latest 2D move input and a move modifier. IL2CPP null, bounds and
 * divide-by-zero checks are disabled for this type.
 */
using Scellecs.Morpeh;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;

namespace Features.Input.Components
{
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]
    public struct InputMoveComponent : IComponent
    {
        public float MoveModifier;
        public Vector2 MoveVector;
    }
}
