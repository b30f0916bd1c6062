/*
 * State of one letter-wheel session: the highlighted slot index, accumulated cursor movement, and
 * lists of chosen and selected letters. The lists are reference fields, so copies of this struct
 * share the same list objects. IL2CPP runtime checks are off.
 */
using System.Collections.Generic;
using Scellecs.Morpeh;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;

namespace Features.Wheel.Components
{
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]
    public struct WheelSession : IComponent
    {
        public int SelectedSlotIndex;
        public Vector2 CursorDelta;
        public List<char> ChosenLetters;
        public List<char> SelectedLetters;
    }
}
