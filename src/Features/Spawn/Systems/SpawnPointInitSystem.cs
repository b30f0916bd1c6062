/*
 * Runs once at startup to place the player: it takes the spawn id left in save data by a scene
 * transition, clears it, picks the matching spawn point, and queues a SpawnPlayerRequest at that
 * point's world position and rotation.
 */
using Features.Saves;
using Features.Scene.Views;
using Features.Spawn.Requests;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Spawn.Systems
{
    public class SpawnPointInitSystem : IInitializer
    {
        public World World { get; set; }
        private readonly SpawnPointView[] _spawnPoints;

        public SpawnPointInitSystem(SpawnPointView[] spawnPoints)
        {
            _spawnPoints = spawnPoints;
        }

        public void OnAwake()
        {
            Saves.Saves.EnsureInitialized();

            var spawnId = Saves.Saves.Data.nextSpawnId;
            // Cleared so the id applies to one scene load only; later loads fall back to the
            // default point.
            Saves.Saves.Data.nextSpawnId = null;

            var point = FindPoint(spawnId);
            if (point == null)
            {
                Debug.LogError("[SpawnPointInitSystem] Spawn points not assigned!");
                return;
            }

            var entity = World.CreateEntity();
            ref var request = ref World.GetStash<SpawnPlayerRequest>().Add(entity);
            request.Position = point.position;
            request.Rotation = point.eulerAngles;
        }

        /// <summary>
        /// Lookup order: exact Id match, then Id "default", then the first array entry, else null.
        /// E.g. id "portal" with points "a" and "default" logs a warning and returns "default".
        /// </summary>
        private Transform FindPoint(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                foreach (var p in _spawnPoints)
                {
                    if (p && p.Id == id) return p.transform;
                }

                Debug.LogWarning($"[SpawnPointInitSystem] Spawn point '{id}' not found, using default");
            }

            foreach (var p in _spawnPoints)
            {
                if (p && p.Id == "default") return p.transform;
            }

            return _spawnPoints.Length > 0 ? _spawnPoints[0].transform : null;
        }

        public void Dispose()
        {
        }
    }
}
