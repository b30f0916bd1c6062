using Scellecs.Morpeh;

namespace GlobalTags
{
    /// <summary>
    /// No fields: the tag's presence alone is what filters read.
    /// </summary>
    public struct PlayerTag : IComponent { }
}
