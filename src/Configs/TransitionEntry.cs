/*
 * A serializable pair linking a TransitionType to an EasyTransition settings asset. TransitionType
 * lists the transition styles and is also what SceneTransitionRequest uses to choose one.
 */
using System;
using EasyTransition;
using Features.Scene.Requests;
using UnityEngine;
using Utils;

namespace Configs
{
    [Serializable]
    public struct TransitionEntry
    {
        public TransitionType type;
        public TransitionSettings settings;
    }

    public enum TransitionType
    {
        Brush,
        CircleWipe,
        DiagonalRectangleGrid,
        DoubleWipe,
        Fade,
        HorizontalCurtain,
        LinearWipe,
        Noise,
        PaintSplash,
        RectangleGrid,
        RectangleWipe,
        VerticalCurtain
    }
}
