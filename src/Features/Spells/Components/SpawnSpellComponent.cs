/*
 * Request data for spawning a spell: its type, start and target positions, and caster. SpellType
 * can be set only by the constructor, which leaves Caster at default, so the caster is assigned
 * separately.
 */
using Configs;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Spells.Components
{
    public struct SpawnSpellComponent : IComponent
    {
        public SpellType SpellType { get; private set; }
        public Vector3 SpawnPosition { get; set; }
        public Vector3 TargetPosition { get; set; }
        public Entity Caster;

        public SpawnSpellComponent(SpellType spellType, Vector3 spawnPosition, Vector3 targetPosition)
        {
            SpellType = spellType;
            SpawnPosition = spawnPosition;
            TargetPosition = targetPosition;
            Caster = default;
        }
    }
}
