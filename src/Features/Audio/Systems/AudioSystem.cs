/*
 * Plays sounds that other code asks for by creating request entities. Each request's audio type is
 * looked up in the settings asset. Each update first frees sources that have stopped, then takes
 * the first player's position as the listener. It then handles 2D requests: looping entries go to
 * one background source, others to a pooled source with no spatial blend. Then it handles 3D
 * requests, which are placed at their position with full spatial blend and dropped if they are
 * beyond the entry's max distance from the listener. Every request entity is removed after one
 * pass, whether or not anything played.
 */
using System.Collections.Generic;
using Configs;
using Contexts;
using GlobalTags;
using Features.Audio.Requests;
using Features.Character.Components;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Audio.Systems
{
    public class AudioSystem : ISystem
    {
        public World World { get; set; }

        private Filter _play2DFilter;
        private Filter _play3DFilter;
        private Filter _playerFilter;

        private Stash<Play2DAudioRequest> _play2DStash;
        private Stash<Play3DAudioRequest> _play3DStash;
        private Stash<TransformComponent> _transformStash;

        private readonly AudioContext _context;
        private readonly AudioSettingsSo _settingsSo;
        private readonly Transform _listenerRoot;

        /// <summary>
        /// _pool holds every source that may be reused and only grows. _busy holds sources started
        /// by this system that the release pass has not yet seen stopped. A source started this
        /// update stays excluded until the next update's release pass, even if isPlaying is not yet
        /// true.
        /// </summary>
        private readonly List<AudioSource> _pool = new(16);
        private readonly List<AudioSource> _busy = new(16);

        public AudioSystem(AudioContext context, AudioSettingsSo settingsSo)
        {
            _context = context;
            _settingsSo = settingsSo;
            // New pooled and background sources are made children of the context's transform; with
            // no context they stay at the scene root.
            _listenerRoot = context != null ? context.transform : null;
        }

        public void OnAwake()
        {
            _play2DFilter = World.Filter.With<Play2DAudioRequest>().Build();
            _play3DFilter = World.Filter.With<Play3DAudioRequest>().Build();

            _playerFilter = World.Filter.With<PlayerTag>()
                                    .With<TransformComponent>()
                                    .Build();

            _play2DStash = World.GetStash<Play2DAudioRequest>();
            _play3DStash = World.GetStash<Play3DAudioRequest>();
            _transformStash = World.GetStash<TransformComponent>();

            // Fills the pool from the context's list, skips null slots, and turns off playOnAwake
            // so pooled sources stay silent until a request plays them.
            if (_context != null && _context.sources != null)
            {
                foreach (var src in _context.sources)
                {
                    if (src == null)
                        continue;

                    src.playOnAwake = false;
                    _pool.Add(src);
                }
            }
        }

        public void OnUpdate(float deltaTime)
        {
            // Release runs before any request is handled, so sources that finished since the last
            // update can be reused this update.
            ReleaseFinishedSources();

            // When no player exists this is Vector3.zero, so 3D audibility is then measured from
            // the origin.
            var listenerPos = GetPlayerPosition();

            Process2DRequests();
            Process3DRequests(listenerPos);
        }

        private void Process2DRequests()
        {
            foreach (var ent in _play2DFilter)
            {
                ref var req = ref _play2DStash.Get(ent);
                var entry = _settingsSo.Get(req.Type);

                if (entry.clip != null)
                {
                    // Looping entries skip the pool and always use the single background source. A
                    // new looping type therefore replaces the current loop, unless it is the same
                    // clip that is already playing.
                    if (entry.isLoop)
                    {
                        PlayOnBackground(entry, req.Volume, req.Pitch);
                    }
                    else
                    {
                        var src = GetFreeSource();
                        if (src != null)
                        {
                            Configure(src, entry, req.Volume, req.Pitch);
                            src.spatialBlend = 0f;
                            src.Play();
                            _busy.Add(src);
                        }
                    }
                }
                else
                {
                    // A missing clip is only logged. The request entity is still removed below, so
                    // it is not retried.
                    Debug.LogWarning($"[AudioSystem] 2D Audio failed: AudioClip is null for Type '{req.Type}' in AudioSettingsSo!");
                }

                // Removes the whole request entity, along with any other components it carries.
                World.RemoveEntity(ent);
            }
        }

        private void Process3DRequests(Vector3 listenerPos)
        {
            foreach (var ent in _play3DFilter)
            {
                ref var req = ref _play3DStash.Get(ent);
                var entry = _settingsSo.Get(req.Type);

                // Sounds that are out of range are dropped, not queued. Unlike the 2D path, a
                // missing clip here is not logged.
                if (entry.clip != null && IsAudible(listenerPos, req.Position, entry.maxDistance))
                {
                    var src = GetFreeSource();
                    if (src != null)
                    {
                        src.transform.position = req.Position;
                        Configure(src, entry, req.Volume, req.Pitch);

                        // Spatial settings are applied after Configure, because Configure sets
                        // only clip, volume, pitch and loop.
                        src.spatialBlend    = 1f;
                        src.rolloffMode     = entry.rolloff;
                        src.minDistance     = entry.minDistance;
                        src.maxDistance     = entry.maxDistance;

                        src.Play();
                        _busy.Add(src);
                    }
                }

                World.RemoveEntity(ent);
            }
        }

        /// <summary>
        /// Returns the position of the first entity the player filter yields. With several players,
        /// iteration order decides which one is the listener.
        /// </summary>
        private Vector3 GetPlayerPosition()
        {
            foreach (var ent in _playerFilter)
            {
                ref var transf = ref _transformStash.Get(ent);
                return transf.Transform.position;
            }

            return Vector3.zero;
        }

        private static bool IsAudible(Vector3 listener, Vector3 source, float maxDist)
        {
            // A max distance of zero or below means unlimited range. Otherwise squared lengths are
            // compared: with maxDist 10, a source 8 units away gives 64 <= 100 and plays, while
            // one 11 units away gives 121 and is dropped.
            if (maxDist <= 0f)
                return true;

            return (source - listener).sqrMagnitude <= maxDist * maxDist;
        }

        /// <summary>
        /// Returns the first pooled source that is neither playing nor in _busy, skipping destroyed
        /// entries. If there is none, it creates a source and adds it to the pool for good, so the
        /// pool grows to match the most sounds played at once.
        /// </summary>
        private AudioSource GetFreeSource()
        {
            for (var i = 0; i < _pool.Count; i++)
            {
                var src = _pool[i];
                if (src == null)
                    continue;

                if (!src.isPlaying && !_busy.Contains(src))
                    return src;
            }

            var go = new GameObject("PooledAudioSource");
            
            if (_listenerRoot)
                go.transform.SetParent(_listenerRoot, false);

            var newSrc = go.AddComponent<AudioSource>();
            newSrc.playOnAwake = false;
            _pool.Add(newSrc);

            return newSrc;
        }

        private void ReleaseFinishedSources()
        {
            // Walks backwards so RemoveAt does not shift items not yet visited. Destroyed sources
            // are dropped as well as stopped ones.
            for (var i = _busy.Count - 1; i >= 0; i--)
            {
                var src = _busy[i];
                if (src == null || !src.isPlaying)
                {
                    _busy.RemoveAt(i);
                }
            }
        }

        private void PlayOnBackground(in AudioEntry entry, float volume, float pitch)
        {
            var bg = _context.backgroundSource;

            // If the context has no background source assigned, one is created on first use and
            // stored back on the context.
            if (!bg)
            {
                var go = new GameObject("BackgroundAudioSource");
                if (_listenerRoot)
                    go.transform.SetParent(_listenerRoot, false);

                bg = go.AddComponent<AudioSource>();
                _context.backgroundSource = bg;
            }

            // A request for the clip that is already looping is ignored, so the music does not
            // restart.
            if (bg.isPlaying && bg.clip == entry.clip)
                return;

            Configure(bg, entry, volume, pitch);
            bg.spatialBlend = 0f;
            bg.loop = true;
            bg.Play();
        }

        /// <summary>
        /// A volume or pitch of zero or below falls back to the entry's value. For example, a
        /// requested volume of 0 with an entry volume of 0.8 gives 0.8, and a requested 0.5 gives
        /// 0.5. The loop flag comes from the entry; PlayOnBackground then forces it to true.
        /// </summary>
        private static void Configure(AudioSource src, in AudioEntry entry, float volume, float pitch)
        {
            src.clip    = entry.clip;
            src.volume  = volume > 0f ? volume : entry.volume;
            src.pitch   = pitch  > 0f ? pitch  : entry.pitch;
            src.loop    = entry.isLoop;
        }
        
        public void Dispose() { }
    }
}
