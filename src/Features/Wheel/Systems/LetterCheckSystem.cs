/*
 * Narrows the candidate words after each letter pick. For every session with KeyPickedEvent, it
 * compares the newest chosen letter with the letter at the same position in each remaining
 * WheelWord. Words that still fit get their matched prefix colored, and words that don't lose
 * their WheelWord component, which CheckWordSystem reads as failure once none remain.
 */
using Features.Wheel.Components;
using Features.Wheel.Views;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Wheel.Systems
{
    public class LetterCheckSystem : ISystem
    {
        public World World { get; set; }

        private Filter _sessionFilter;
        private Filter _wordFilter;
        
        private Stash<WheelSession> _wheelSessionStash;
        private Stash<WheelWord> _wheelWordStash;

        private readonly WheelView _wheelView;

        public LetterCheckSystem(WheelView wheelView)
        {
            _wheelView = wheelView;
        }
        
        public void OnAwake()
        {
            _sessionFilter = World.Filter
                .With<WheelSession>()
                .With<KeyPickedEvent>()
                .Build();
            
            _wordFilter = World.Filter
                .With<WheelWord>()
                .Build();
            
            _wheelSessionStash = World.GetStash<WheelSession>();
            _wheelWordStash = World.GetStash<WheelWord>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _sessionFilter)
            {
                ref var session = ref _wheelSessionStash.Get(entity);

                // The letter compared is the one under the currently selected slot, read from
                // SelectedLetters rather than from the stored ChosenLetters entry.
                var lastIndex = session.SelectedSlotIndex;
                // The newest letter is the last in ChosenLetters, so its position in the word is
                // Count - 1; the third pick checks Word[2].
                var chosenLetterIndex = session.ChosenLetters.Count - 1;

                foreach (var wordEntity in _wordFilter)
                {
                    ref var wordComponent = ref _wheelWordStash.Get(wordEntity);
                    
                    if (wordComponent.Word[chosenLetterIndex] == session.SelectedLetters[lastIndex])
                    {
                        _wheelView.ColorLetter(wordComponent.Index, chosenLetterIndex);
                    }
                    else
                    {
                        _wheelWordStash.Remove(wordEntity);
                    }
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
