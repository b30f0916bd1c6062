using Scellecs.Morpeh;

namespace GlobalTags
{
    /// <summary>
    /// Holds nothing; filters match on whether an entity has it.
    /// </summary>
    public struct EnemiesSpawnedTag : IComponent { }
}
