using Scellecs.Morpeh;
using Unity.IL2CPP.CompilerServices;

namespace Features.Input.Events
{
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]
    public struct DashEvent : IComponent { }
}
