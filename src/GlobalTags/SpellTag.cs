using Scellecs.Morpeh;

namespace GlobalTags
{
    /// <summary>
    /// Data-free marker; its presence on an entity is the flag.
    /// </summary>
    public struct SpellTag : IComponent { }
}
