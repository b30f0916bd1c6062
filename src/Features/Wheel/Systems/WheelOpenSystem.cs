/*
 * Opens the letter wheel in answer to a PrepareSpellEvent on an entity that is neither
 * wheel-silenced nor tagged with WheelLockTag. It builds a new WheelSession with five distinct
 * letters drawn from a fixed pool and creates five distinct candidate words, spelled from those
 * letters, as WheelWord entities. It then fills and shows the WheelView and locks and hides the
 * cursor so the mouse steers the wheel. The event is removed once handled, and nothing opens while
 * a session or a pending SpawnSpellComponent exists.
 */
using System.Collections.Generic;
using System.Text;
using Configs;
using Features.Input.Events;
using Features.Spells.Components;
using Features.Wheel.Components;
using Features.Wheel.Views;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Wheel.Systems
{
    public class WheelOpenSystem : ISystem
    {
        public World World { get; set; }
        
        private Filter _filter;
        
        private Stash<WheelSession> _wheelSessionStash;
        private Stash<WheelWord> _wheelWordStash;
        private Stash<SpawnSpellComponent> _spawnSpellComponentStash;

        private const int WordsCount = 5;
        private const int LettersCount = 5;
        
        /// <summary>
        /// A scratch list reused by each call; the session gets its own copy of it.
        /// </summary>
        private List<char> _chosenLetters = new();
        
        private readonly WorldSettingsSo _worldSettings;
        private readonly List<char> _letters;
        private WheelView _wheelView;
        
        public WheelOpenSystem(WheelView wheelView, WorldSettingsSo worldSettings)
        {
            _letters = new List<char>()
            {
                'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'O', 'U', 'Y',
            };
            _wheelView = wheelView;
            _worldSettings = worldSettings;
        }
        
        public void OnAwake()
        {
            _filter = World.Filter
                .With<PrepareSpellEvent>()
                .Without<WheelSilenceComponent>()
                .Without<WheelLockTag>()
                .Build();

            _wheelSessionStash = World.GetStash<WheelSession>();
            _wheelWordStash = World.GetStash<WheelWord>();
            _spawnSpellComponentStash = World.GetStash<SpawnSpellComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            // An open round or a spell waiting to spawn blocks opening, and the PrepareSpellEvent
            // stays on its entity until then.
            if (_wheelSessionStash.IsEmpty() == false || _spawnSpellComponentStash.IsEmpty() == false) return;

            foreach (var entity in _filter)
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                
                var sessionEntity = World.CreateEntity();
                ref var session = ref _wheelSessionStash.Add(sessionEntity);

                GenerateLetters();

                session.SelectedLetters = new List<char>(_chosenLetters);
                session.CursorDelta = Vector2.zero;
                session.ChosenLetters = new List<char>();
                // -1 means no slot is selected until the mouse leaves the dead zone.
                session.SelectedSlotIndex = -1;

                // GenerateWords must run after GenerateLetters, because it spells words only from
                // _chosenLetters.
                GenerateWords();
                _wheelView.EnableCanvas();

                World.GetStash<PrepareSpellEvent>().Remove(entity);
            }
        }

        private void GenerateLetters()
        {
            _chosenLetters.Clear();
            List<char> bufferLetters = new List<char>(_letters);
    
            for (var i = 0; i < LettersCount; i++)
            {
                // Drawing from a shrinking copy of the pool gives five different letters out of
                // twelve, so the HashSet passed to the view keeps all five.
                var index = Random.Range(0, bufferLetters.Count);
                var selectedLetter = bufferLetters[index];
        
                _chosenLetters.Add(selectedLetter);
                bufferLetters.Remove(selectedLetter); // Удаляем, чтобы не падала
            }
            
            HashSet<char> result = new HashSet<char>(_chosenLetters);
            _wheelView.SetLetter(result);
        }

        private void GenerateWords()
        {
            HashSet<string> result = new HashSet<string>();
            
            for (int i = 0; i < WordsCount; i++)
            {
                string word;
                while (true)
                {
                    StringBuilder sb = new StringBuilder(_worldSettings.wordLength);
        
                    for (int j = 0; j < LettersCount; j++)
                    {
                        var index = Random.Range(0, _chosenLetters.Count);
                        sb.Append(_chosenLetters[index]);
                    }
                    word = sb.ToString();
                    
                    // A duplicate word fails Add and is redrawn; with 5^5 = 3125 possible words,
                    // repeats are rare.
                    if (result.Add(word))
                        break;
                }

                var wordEntity = World.CreateEntity();
                // Index i is the word's generation order; LetterCheckSystem uses it as the view
                // slot and PrepareSpellSystem as the spell type.
                _wheelWordStash.Add(wordEntity, new WheelWord(i, word));
            }
            
            _wheelView.SetWords(result);
        }

        public void Dispose()
        {
        }
    }
}
