/*
 * An entity's health pool: current and maximum values plus armor.
 */
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Health.Components
{
    public struct HealthComponent : IComponent
    {
        public float Current;
        public float Max;
        public float Armor;
    }
}
