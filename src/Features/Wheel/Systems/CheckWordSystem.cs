/*
 * Decides after each letter pick whether the wheel round has failed or finished. It handles
 * sessions carrying KeyPickedEvent: with no WheelWord left it fails the round, and once enough
 * letters are chosen it completes it. Either way it hides the wheel canvas and leaves a
 * WordFailedEvent or WordCompletedEvent for PrepareSpellSystem to resolve.
 */
using Configs;
using Features.Wheel.Components;
using Features.Wheel.Views;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Wheel.Systems
{
    public class CheckWordSystem : ISystem
    {
        public World World { get; set; }

        private Filter _sessionFilter;

        private Stash<WheelSession> _sessionStash;
        private Stash<WheelWord> _wordStash;
        private Stash<KeyPickedEvent> _keyPickedStash;
        private Stash<WordCompletedEvent> _wordCompletedStash;
        private Stash<WordFailedEvent> _wordFailedStash;

        private readonly WheelView _wheelView;
        private readonly WorldSettingsSo _worldSettings;
        
        public CheckWordSystem(WheelView wheelView, WorldSettingsSo worldSettings)
        {
            _wheelView = wheelView;
            _worldSettings = worldSettings;
        }

        public void OnAwake()
        {
            _sessionFilter = World.Filter
                .With<WheelSession>()
                .With<KeyPickedEvent>()
                .Build();

            _sessionStash = World.GetStash<WheelSession>();
            _wordStash =  World.GetStash<WheelWord>();
            _keyPickedStash = World.GetStash<KeyPickedEvent>();
            _wordCompletedStash = World.GetStash<WordCompletedEvent>();
            _wordFailedStash = World.GetStash<WordFailedEvent>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _sessionFilter)
            {
                // IsEmpty checks the whole stash, so this fires only when every candidate word has
                // lost its WheelWord to a mismatch.
                if (_wordStash.IsEmpty())
                {
                    Debug.Log("Слово НЕ собрано");
                    
                    _wheelView.DisableCanvas();

                    _wordFailedStash.Add(entity);
                    _keyPickedStash.Remove(entity);
                    
                    // Returning ends the whole update, so no other session is examined this frame.
                    return; 
                }

                if (_sessionStash.Get(entity).ChosenLetters.Count == _worldSettings.wordLength + 1)
                {
                    Debug.Log("Слово собрано");

                    _wheelView.DisableCanvas();
                    
                    _wordCompletedStash.Add(entity);
                }

                // Removing KeyPickedEvent here keeps the same pick from being checked again next
                // frame.
                if (_sessionStash.IsEmpty() == false)
                {
                    _keyPickedStash.Remove(entity);
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
