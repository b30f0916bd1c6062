/*
 * Puts a timed silence on each entity that raised a cast event this frame and isn't already
 * silenced, then consumes the event. If any pending spawn request has a non-default spell type,
 * the silence is skipped for that frame, so wheel spells don't silence the caster. The event is
 * removed here, so any system that reads it has to run earlier in the frame.
 */
using System;
using Configs;
using Features.Input.Events;
using Features.Spells.Components;
using Scellecs.Morpeh;

namespace Features.Spells.Systems
{
    public class ApplySilenceSystem : ISystem, IInitializer, IDisposable
    {
        private Filter _filter;
        private Filter _specialCastFilter;

        private Stash<SpawnSpellComponent> _spawnSpellStash;
        private readonly WorldSettingsSo _worldSettings;

        public World World { get; set; }

        public ApplySilenceSystem(WorldSettingsSo worldSettings)
        {
            _worldSettings = worldSettings;
        }

        public void OnAwake()
        {
            _filter = World.Filter
                .With<CastSpellEvent>()
                .Without<SilenceComponent>()
                .Build();

            _specialCastFilter = World.Filter
                .With<SpawnSpellComponent>()
                .With<SpawnSpellRequest>()
                .Build();

            _spawnSpellStash = World.GetStash<SpawnSpellComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            // Becomes true as soon as one queued spawn request is for a non-default spell, and the
            // scan stops at the first match.
            var isSpecialCast = false;
            foreach (var castEntity in _specialCastFilter)
            {
                if (_spawnSpellStash.Get(castEntity).SpellType != SpellType.Default)
                {
                    isSpecialCast = true;
                    break;
                }
            }

            foreach (var entity in _filter)
            {
                if (!isSpecialCast)
                {
                    World.GetStash<SilenceComponent>()
                        .Add(entity, new SilenceComponent(_worldSettings.silenceTime));
                }

                // The event is removed whether or not silence was applied, so each event is
                // handled once.
                World.GetStash<CastSpellEvent>().Remove(entity);
            }
        }

        public void Dispose()
        {
        }
    }
}
