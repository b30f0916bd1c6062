/*
 * A component linking an entity to its Unity CharacterController. The IL2CPP attributes turn off
 * null, array-bounds and divide-by-zero checks in the generated code for this type.
 */
using Scellecs.Morpeh;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;

namespace Features.Character.Components
{
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]
    public struct CharacterComponent : IComponent
    {
        public CharacterController Controller;
    }
}
