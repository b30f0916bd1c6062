/*
 * A serializable pair linking a SpellType to its SpellData, plus the SpellType enum. Default is
 * its first member and therefore its zero value.
 */
using System;
using Features.Spells.Components;
using UnityEngine;
using Utils;

namespace Configs
{
    [Serializable]
    public struct SpellEntry
    {
        public SpellType type;
        public SpellData data;
    }

    public enum SpellType
    {
        Default,
        Fire,
        Electricity,
        Ice,
        Poison,
        Light
    }
}
