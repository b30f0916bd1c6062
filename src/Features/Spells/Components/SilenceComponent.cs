/*
 * Component holding a single ExistTime, set through the constructor; the player spawns with 0.2.
 */
using Scellecs.Morpeh;

namespace Features.Spells.Components
{
    public struct SilenceComponent : IComponent
    {
        public float ExistTime { get; set; }

        public SilenceComponent(float existTime)
        {
            ExistTime = existTime;
        }
    }
}
