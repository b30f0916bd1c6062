/*
 * Strips every CastSpellEvent and PrepareSpellEvent component from its entity each update. These
 * components therefore act as one-shot events that last only until this system next runs.
 */
using Features.Input.Events;
using Scellecs.Morpeh;

namespace Features.Cleaner.Systems
{
    public class CleanerSystem : ISystem
    {
        private Filter _castEventFilter;
        private Filter _prepareEventFilter;
        
        public World World { get; set; }
        
        private Stash<CastSpellEvent> _castSpellStash;
        private Stash<PrepareSpellEvent> _prepareSpellStash;

        public void OnAwake()
        {
            _castEventFilter = World.Filter.With<CastSpellEvent>().Build();
            _prepareEventFilter = World.Filter.With<PrepareSpellEvent>().Build();
            
            _castSpellStash = World.GetStash<CastSpellEvent>();
            _prepareSpellStash = World.GetStash<PrepareSpellEvent>();
        }

        public void OnUpdate(float deltaTime)
        {
            // Systems that react to these events must run before this one in the same update. An
            // event added earlier in the update is otherwise removed before they can read it.
            foreach (Entity entity in _castEventFilter)
            {
                _castSpellStash.Remove(entity);
            }
            
            foreach (Entity entity in _prepareEventFilter)
            {
                _prepareSpellStash.Remove(entity);
            }
        }

        public void Dispose()
        {
        }
    }
}
