/*
 * Categories used to look up audio entries and to tag play requests.
 */
using UnityEngine;
using Utils;

namespace Configs
{
    public enum AudioType
    {
        Background,
        Footstep,
        SpellCast,
        Game
    }
}
