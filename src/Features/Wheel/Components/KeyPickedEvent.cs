/*
 * An event component carrying the character picked on the letter wheel. IL2CPP null, bounds and
 * divide-by-zero checks are off for this type.
 */
using Scellecs.Morpeh;
using Unity.IL2CPP.CompilerServices;

namespace Features.Wheel.Components
{
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]
    public struct KeyPickedEvent : IComponent
    {
        public char Key;
    }
}
