/*
 * Counts down both kinds of silence timer by the frame time. Each component is removed once its
 * remaining time reaches zero or below, which ends that silence. The two loops work alike and
 * touch only their own component.
 */
using System;
using Features.Spells.Components;
using Features.Wheel.Components;
using Scellecs.Morpeh;

namespace Features.Spells.Systems
{
    public class RemoveSilenceSystem : ISystem, IInitializer, IDisposable
    {
        private Filter _silenceFilter;
        private Filter _wheelSilenceFilter;

        private Stash<SilenceComponent> _silenceStash;
        private Stash<WheelSilenceComponent> _wheelSilenceStash;

        public World World { get; set; }

        public void OnAwake()
        {
            _silenceFilter = World.Filter.With<SilenceComponent>().Build();
            _wheelSilenceFilter = World.Filter.With<WheelSilenceComponent>().Build();

            _silenceStash = World.GetStash<SilenceComponent>();
            _wheelSilenceStash = World.GetStash<WheelSilenceComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _silenceFilter)
            {
                ref var silence = ref _silenceStash.Get(entity);
                silence.ExistTime -= deltaTime;
                // With 1.5 s of silence and 0.5 s frames the time goes 1.0, 0.5, 0.0, so the
                // component is removed on the third frame. A starting time of zero or less ends it
                // on the first update.
                if (silence.ExistTime <= 0)
                    _silenceStash.Remove(entity);
            }

            foreach (var entity in _wheelSilenceFilter)
            {
                ref var silence = ref _wheelSilenceStash.Get(entity);
                silence.ExistTime -= deltaTime;
                if (silence.ExistTime <= 0)
                    _wheelSilenceStash.Remove(entity);
            }
        }

        public void Dispose()
        {
        }
    }
}
