using Scellecs.Morpeh;

namespace GlobalTags
{
    /// <summary>
    /// Marks the entity that holds the spawned camera's Cinemachine and Camera components.
    /// </summary>
    public struct CameraTag : IComponent { }
}
