using Scellecs.Morpeh;

namespace GlobalTags
{
    /// <summary>
    /// Carries no data; systems test only whether an entity has it.
    /// </summary>
    public struct CameraTargetTag : IComponent { }
}
