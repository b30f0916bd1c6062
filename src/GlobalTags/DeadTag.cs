using Scellecs.Morpeh;

namespace GlobalTags
{
    /// <summary>
    /// No fields: only having or lacking this tag carries meaning.
    /// </summary>
    public struct DeadTag : IComponent { }
}
