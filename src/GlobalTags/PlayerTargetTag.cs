using Scellecs.Morpeh;

namespace GlobalTags
{
    /// <summary>
    /// An empty marker; systems check only whether an entity carries it.
    /// </summary>
    public struct PlayerTargetTag : IComponent { }
}
