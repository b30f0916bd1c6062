using Scellecs.Morpeh;

namespace GlobalTags
{
    /// <summary>
    /// An empty tag; only adding or removing it changes anything.
    /// </summary>
    public struct UnsafeTileTag : IComponent { }
}
