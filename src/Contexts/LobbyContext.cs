/*
 * Scene component with no logic for the lobby. It holds the player and camera prefabs, the spawn
 * points, the world and transition settings, and the audio context and settings, all assigned in
 * the inspector.
 */
using Configs;
using Features.Scene.Views;
using UnityEngine;

namespace Contexts
{
    public class LobbyContext : MonoBehaviour
    {
        [Header("Players")]
        public GameObject playerPrefab;
        public GameObject cameraPrefab;
        public SpawnPointView[] spawnPoints;

        [Header("Settings")]
        public WorldSettingsSo worldSettingsSo;
        public TransitionsSettings transitionSettings;
        
        [Header("Audio")]
        public AudioContext audioContext;
        public AudioSettingsSo audioSettings;
    }
}
