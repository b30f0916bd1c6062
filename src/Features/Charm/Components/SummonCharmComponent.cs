/*
 * Component for a single summon request: which spell to show and where. Both values are set at
 * construction and can only be read afterwards.
 */
using Configs;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Charm.Components
{
    public struct SummonCharmComponent : IComponent
    {
        public SpellType SpellType { get; private set; }
        public Vector3 Position { get; private set; }

        public SummonCharmComponent(SpellType spellType, Vector3 position)
        {
            SpellType = spellType;
            Position = position;
        }
    }
}
