using Scellecs.Morpeh;

namespace Features.Raycast.Events
{
    /// <summary>
    /// Empty marker component; its presence on an entity is the whole message.
    /// </summary>
    public struct ClickEvent : IComponent { }
}
