using Scellecs.Morpeh;

namespace GlobalTags
{
    /// <summary>
    /// Data-free tag; adding or removing it is the whole signal.
    /// </summary>
    public struct EnemyTag : IComponent { }
}
