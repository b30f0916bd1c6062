/*
 * Enums for tutorial setup: the conditions a step can wait on, where the panel is placed, and
 * which element an arrow points at.
 */
using UnityEngine;

namespace Configs
{
    public enum TutorialCondition
    {
        LeftClick,
        RightClick,
        TypingFinished,
        WordCompleted,
        WordFailed,
        SpellSpawned,
        Timer
    }
    
    public enum TutorialPanelPreset
    {
        Center,
        Left,
        Right
    }
    
    public enum TutorialArrowTarget
    {
        /// <summary>
        /// The explicit numbers keep serialized values fixed if members are reordered. None is 0,
        /// the default.
        /// </summary>
        None         = 0,
        SilenceIcon  = 1,
        WheelCenter  = 2,
        RecipesPanel = 3,
    }
}
