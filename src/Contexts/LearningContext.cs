/*
 * Scene component with no logic for the learning scene. It holds the player and camera prefabs,
 * the spawn points, the UI views including the tutorial view, the tutorial sequence asset, the
 * spell parent, the world, transition and spell settings, and the audio references. Every field is
 * set in the inspector.
 */
using Configs;
using Features.Wheel.Views;
using Features.Scene.Views;
using Features.Tutorial.Views;
using Features.UI.Views;
using UnityEngine;

namespace Contexts
{
    public class LearningContext : MonoBehaviour
    {
        [Header("Players")]
        public GameObject playerPrefab;
        public GameObject cameraPrefab;
        public SpawnPointView[] spawnPoints;

        [Header("Views")]
        public WheelView wheelView;
        public SilenceStatusView silenceStatusView;
        public HealthBarView healthBarView;
        public TutorialView tutorialView;

        [Header("Tutorial")]
        public TutorialSequenceSo tutorialSequence;

        [Header("Misc")]
        public Transform spellParent;

        [Header("Settings")]
        public WorldSettingsSo worldSettingsSo;
        public TransitionsSettings transitionSettings;
        public SpellSettings spellSettings;
        
        [Header("Audio")]
        public AudioContext audioContext;
        public AudioSettingsSo audioSettings;
    }
}
