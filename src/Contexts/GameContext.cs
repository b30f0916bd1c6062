/*
 * Scene component with no logic that gathers everything the game scene needs in one place: player,
 * camera and enemy prefabs, the spell parent, UI views, settings assets, the audio context, the
 * audio settings and a meme database. Every field is public and assigned in the inspector, so
 * systems can be given these through one reference.
 */
using Configs;
using Features.Wheel.Views;
using Features.UI.Views;
using UnityEngine;

namespace Contexts
{
    public class GameContext : MonoBehaviour
    {
        [Header("Players settings")]
        public GameObject playerPrefab;
        public GameObject cameraPrefab;
        public GameObject enemyPrefab;
        public Transform spellParent;
        
        [Header("Views")]
        public WheelView wheelView;
        public SilenceStatusView silenceStatusView;
        public HealthBarView healthBarView;

        [Header("Settings")]
        public WorldSettingsSo worldSettingsSo;
        public TransitionsSettings transitionSettings;
        public DungeonPrefabs dungeonPrefabs;
        public SpellSettings spellSettings;
        public EnemySettingsSo enemySettingsSo;
        
        [Header("Audio")]
        public AudioContext audioContext;
        public AudioSettingsSo audioSettingsSo;
        public MemeDatabaseSo memeDatabase;
    }
}
