/*
 * Holds an entity's combat stats. The + operator adds two sets field by field, as SpawnSpellSystem
 * does with caster and spell stats. The sum isn't clamped, so crit chances of 0.6 and 0.5 give
 * 1.1.
 */
using System;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Stats.Components
{
    [Serializable]
    public struct StatsComponent : IComponent
    {
        public float MaxHealth;
        public float Damage;
        public float Armor;

        [Range(0, 1)]
        public float CritChance;

        public float CritMultiplier;
        public float ArmorPenetration;
        public static StatsComponent operator +(StatsComponent a, StatsComponent b) => new()
        {
            MaxHealth = a.MaxHealth + b.MaxHealth,
            Damage = a.Damage + b.Damage,
            Armor = a.Armor + b.Armor,
            CritChance = a.CritChance + b.CritChance,
            CritMultiplier = a.CritMultiplier + b.CritMultiplier,
            ArmorPenetration = a.ArmorPenetration + b.ArmorPenetration
        };
    }
}
