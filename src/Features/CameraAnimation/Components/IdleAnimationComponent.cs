/*
 * Per-entity idle camera animation state: whether it is active, its PrimeTween handle, and its
 * duration and amplitude.
 */
using PrimeTween;
using Scellecs.Morpeh;

namespace Features.CameraAnimation.Components
{
    public struct IdleAnimationComponent : IComponent
    {
        public bool Active;
        public Tween Tween;
        public float Duration;
        public float Amplitude;
    }
}
