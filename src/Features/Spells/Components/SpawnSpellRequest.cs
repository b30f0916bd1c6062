using Scellecs.Morpeh;

namespace Features.Spells.Components
{
    /// <summary>
    /// Empty marker component; it carries no data.
    /// </summary>
    public struct SpawnSpellRequest : IComponent { }
}
