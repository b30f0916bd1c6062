using Scellecs.Morpeh;

namespace GlobalTags
{
    /// <summary>
    /// Carries no data; only its presence on an entity matters.
    /// </summary>
    public struct GroundedTag : IComponent { }
}
