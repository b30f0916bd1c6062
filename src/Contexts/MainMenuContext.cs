/*
 * Scene component for the main menu. It holds the camera prefab, the player-target view the menu
 * camera follows, the world and transition settings, and the audio references.
 */
using Configs;
using Features.Camera.Views;
using UnityEngine;

namespace Contexts
{
    public class MainMenuContext : MonoBehaviour
    {
        [Header("Target")]
        public PlayerTargetView cameraTarget;
        public GameObject cameraPrefab;

        [Header("Settings")]
        public WorldSettingsSo worldSettingsSo;
        public TransitionsSettings transitionSettings;
        
        [Header("Audio")]
        public AudioContext audioContext;
        public AudioSettingsSo audioSettings;
    }
}
