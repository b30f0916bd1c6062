using Scellecs.Morpeh;

namespace GlobalTags
{
    /// <summary>
    /// An empty marker struct; its presence on an entity is the flag.
    /// </summary>
    public struct EndTileTag : IComponent { }
}
