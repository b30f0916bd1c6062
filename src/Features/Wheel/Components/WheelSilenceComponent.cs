/*
 * Holds a time in ExistTime; while it is present on an entity, WheelOpenSystem won't open the
 * wheel for that entity.
 */
using Scellecs.Morpeh;

namespace Features.Wheel.Components
{
    public struct WheelSilenceComponent : IComponent
    {
        public float ExistTime { get; set; }

        public WheelSilenceComponent(float existTime)
        {
            ExistTime = existTime;
        }
    }
}
