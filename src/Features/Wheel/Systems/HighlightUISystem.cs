/*
 * Keeps the wheel slot highlight in step with WheelSession.SelectedSlotIndex, recoloring only the
 * slot that was left and the slot that was entered whenever the index changes.
 */
using Features.Wheel.Components;
using Features.Wheel.Views;
using Scellecs.Morpeh;

namespace Features.Wheel.Systems
{
    public class HighlightUISystem : ISystem
    {
        /// <summary>
        /// Starts at -2, a value no shown code assigns to SelectedSlotIndex, so the first update
        /// always counts as a change; this one field is shared across all sessions.
        /// </summary>
        private int _lastSlotIndex = -2;
        
        private Filter _filter;
        
        public World World { get; set; }

        private Stash<WheelSession> _wheelSessionStash;

        private readonly WheelView _wheelView;

        public HighlightUISystem(WheelView wheelView)
        {
            _wheelView = wheelView;
        }

        public void OnAwake()
        {
            _filter = World.Filter
                .With<WheelSession>()
                .Build();

            _wheelSessionStash = World.GetStash<WheelSession>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var currentSlotIndex = ref _wheelSessionStash.Get(entity).SelectedSlotIndex;
                
                if (_lastSlotIndex != currentSlotIndex)
                {
                    // Negative indexes mean no slot is selected, so they are never passed to the
                    // view.
                    if (_lastSlotIndex >= 0)
                        _wheelView.DisableLetter(_lastSlotIndex);
                    
                    _lastSlotIndex = currentSlotIndex;
                    
                    if (_lastSlotIndex >= 0) 
                        _wheelView.EnableLetter(_lastSlotIndex);
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
