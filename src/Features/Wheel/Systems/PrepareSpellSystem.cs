/*
 * Resolves a finished wheel round once CheckWordSystem has tagged its session. A completed word
 * becomes a new entity with a SpawnSpellComponent, whose spell type comes from the surviving
 * word's index and whose caster is a player entity. A failed word puts a WheelSilenceComponent on
 * every player for wheelSilenceTime. In both cases the remaining word entities and the session
 * entity are destroyed, which drops the event tags with them.
 */
using Configs;
using Features.Spells.Components;
using Features.Wheel.Components;
using GlobalTags;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Wheel.Systems
{
    public class PrepareSpellSystem : ISystem
    {
        public World World { get; set; }

        private Filter _sessionFilter;
        private Filter _wordFilter;
        private Filter _playerFilter;

        private Stash<WheelWord> _wordStash;
        private Stash<WordCompletedEvent> _wordCompletedStash;
        private Stash<WordFailedEvent> _wordFailedStash;
        private Stash<SpawnSpellComponent> _spawnSpellComponentStash;
        private Stash<WheelSilenceComponent> _wheelSilenceStash;

        private WorldSettingsSo _worldSettings;
        
        public PrepareSpellSystem(WorldSettingsSo worldSettings)
        {
            _worldSettings = worldSettings;
        }

        public void OnAwake()
        {
            _sessionFilter = World.Filter
                .With<WheelSession>()
                .Build();

            _wordFilter = World.Filter
                .With<WheelWord>()
                .Build();

            _playerFilter = World.Filter
                .With<PlayerTag>()
                .Build();
            
            _wordStash =  World.GetStash<WheelWord>();
            _wordCompletedStash = World.GetStash<WordCompletedEvent>();
            _wordFailedStash = World.GetStash<WordFailedEvent>();
            _spawnSpellComponentStash = World.GetStash<SpawnSpellComponent>();
            _wheelSilenceStash = World.GetStash<WheelSilenceComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var sessionEntity in _sessionFilter)
            {
                if (_wordCompletedStash.Has(sessionEntity))
                {
                    var spellType = SpellType.Default;
                    foreach (var wordEntity in _wordFilter)
                    {
                        // With several words left, the last one iterated decides, and with none
                        // the type stays Default; index 0 becomes SpellType value 1 and index 4
                        // becomes value 5.
                        spellType = (SpellType)(_wordStash.Get(wordEntity).Index + 1);
                        World.RemoveEntity(wordEntity);
                    }
                    
                    var preSpell = World.CreateEntity();
                    _spawnSpellComponentStash.Add(preSpell, new SpawnSpellComponent(spellType, Vector3.zero, Vector3.zero));

                    foreach (var player in _playerFilter)
                    {
                        _spawnSpellComponentStash.Get(preSpell).Caster = player;
                        // Only the first player found becomes the caster.
                        break;
                    }
                    
                    World.RemoveEntity(sessionEntity);
                }
                else if (_wordFailedStash.Has(sessionEntity))
                {
                    foreach (var player in _playerFilter)
                    {
                        // Every player-tagged entity gets the same silence length, read from
                        // settings.
                        _wheelSilenceStash.Add(player, new WheelSilenceComponent(_worldSettings.wheelSilenceTime));
                    }
                    
                    foreach (var wordEntity in _wordFilter)
                    {
                        World.RemoveEntity(wordEntity);
                    }
                    
                    // Destroying the session empties the WheelSession stash, one of the two
                    // conditions WheelOpenSystem checks before opening again.
                    World.RemoveEntity(sessionEntity);
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
