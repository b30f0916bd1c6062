/*
 * A request to damage a Target on behalf of a Source, carrying the base amount, crit chance and
 * multiplier, armor penetration and spell element.
 */
using Configs;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Health.Requests
{
    public struct DamageRequest : IComponent
    {
        public Entity Target;
        public Entity Source;
        public float Amount;
        public float CritChance;
        public float CritMultiplier;
        public float ArmorPenetration;
        public SpellType SpellType;
    }
}
