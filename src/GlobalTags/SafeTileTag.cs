using Scellecs.Morpeh;

namespace GlobalTags
{
    /// <summary>
    /// Holds no data; having the tag or not is the information.
    /// </summary>
    public struct SafeTileTag : IComponent { }
}
