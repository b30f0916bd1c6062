/*
 * Mirrors two timed effects on player-tagged entities, SilenceComponent and WheelSilenceComponent,
 * onto a SilenceStatusView as fill ratios. Each effect has its own active flag and a total
 * captured on the first frame the component is seen, so the fill is the current ExistTime divided
 * by that starting value. When the component disappears, the matching icon is hidden once and the
 * flag resets, so the next effect captures a fresh total.
 */
using Features.Spells.Components;
using Features.UI.Views;
using Features.Wheel.Components;
using GlobalTags;
using Scellecs.Morpeh;

namespace Features.UI.Systems
{
    public class SilenceStatusSystem : ISystem
    {
        public World World { get; set; }

        private Filter _playerFilter;

        private Stash<SilenceComponent> _silenceStash;
        private Stash<WheelSilenceComponent> _wheelSilenceStash;

        private readonly SilenceStatusView _view;

        /// <summary>
        /// Flags and totals belong to the system, not to an entity, so all player entities share
        /// them.
        /// </summary>
        private bool _silenceActive;
        private bool _wheelSilenceActive;

        private float _silenceTotal;
        private float _wheelSilenceTotal;

        public SilenceStatusSystem(SilenceStatusView view)
        {
            _view = view;
        }

        public void OnAwake()
        {
            _playerFilter = World.Filter.With<PlayerTag>().Build();

            _silenceStash = World.GetStash<SilenceComponent>();
            _wheelSilenceStash = World.GetStash<WheelSilenceComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _playerFilter)
            {
                if (_silenceStash.Has(entity))
                {
                    var time = _silenceStash.Get(entity).ExistTime;
                    
                    if (!_silenceActive)
                    {
                        _silenceActive = true;
                        _silenceTotal = time;
                    }
                    // Example: ExistTime 4 when first seen and 1 now gives 0.25; a starting value
                    // of zero or less shows 0 instead of dividing.
                    _view.SetSilence(_silenceTotal > 0 ? time / _silenceTotal : 0);

                }
                else if (_silenceActive)
                {
                    _silenceActive = false;
                    _view.HideSilence();
                }

                if (_wheelSilenceStash.Has(entity))
                {
                    var time = _wheelSilenceStash.Get(entity).ExistTime;
                    
                    if (!_wheelSilenceActive)
                    {
                        _wheelSilenceActive = true;
                        _wheelSilenceTotal = time;
                    }
                    _view.SetWheelSilence(_wheelSilenceTotal > 0 ? time / _wheelSilenceTotal : 0);
                }
                else if (_wheelSilenceActive)
                {
                    _wheelSilenceActive = false;
                    _view.HideWheelSilence();
                }
            }
        }

        public void Dispose() { }
    }
}
