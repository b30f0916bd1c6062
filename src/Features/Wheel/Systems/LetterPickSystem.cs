/*
 * Turns a player's CastSpellEvent into a chosen letter while the wheel is open. The letter under
 * the selected slot is appended to WheelSession.ChosenLetters, and the session is marked with
 * KeyPickedEvent for the checking systems. Each event is consumed whether or not a slot was
 * selected, so a cast with the cursor in the dead zone picks nothing.
 */
using Features.Input.Events;
using Features.Wheel.Components;
using Scellecs.Morpeh;

namespace Features.Wheel.Systems
{
    public class LetterPickSystem : ISystem
    {
        public World World { get; set; }
        
        private Filter _sessionFilter;
        private Filter _castEventFilter;
        
        private Stash<WheelSession> _wheelSessionStash;

        public void OnAwake()
        {
            _sessionFilter = World.Filter
                .With<WheelSession>()
                .Build();

            _castEventFilter = World.Filter
                .With<CastSpellEvent>()
                .With<GlobalTags.PlayerTag>()
                .Build();

            _wheelSessionStash = World.GetStash<WheelSession>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var sessionEntity in _sessionFilter)
            {
                ref var session = ref _wheelSessionStash.Get(sessionEntity);
                
                foreach (var eventEntity in _castEventFilter)
                {
                    var currentIndex = session.SelectedSlotIndex;

                    if (session.SelectedSlotIndex >= 0)
                    {
                        session.ChosenLetters.Add(session.SelectedLetters[currentIndex]);

                        // The Has check keeps a second pick in the same frame from adding the
                        // event twice.
                        if (World.GetStash<KeyPickedEvent>().Has(sessionEntity) == false)
                        {
                            World.GetStash<KeyPickedEvent>().Add(sessionEntity);
                        }
                    }

                    World.GetStash<CastSpellEvent>().Remove(eventEntity);
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
