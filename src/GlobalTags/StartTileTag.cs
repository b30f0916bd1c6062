using Scellecs.Morpeh;

namespace GlobalTags
{
    /// <summary>
    /// No fields: filters match only on whether this tag is present.
    /// </summary>
    public struct StartTileTag : IComponent { }
}
