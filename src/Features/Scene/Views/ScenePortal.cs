/*
 * Trigger volume that, the first time a player-faction entity enters, queues a scene transition
 * request in the default world, picking the destination by whether learning is completed.
 */
using Configs;
using Features.Scene.Requests;
using Features.Saves;
using Scellecs.Morpeh;
using UnityEngine;
using Utils;

namespace Features.Scene.Views
{
    [RequireComponent(typeof(Collider))]
    public class ScenePortal : MonoBehaviour
    {
        [SerializeField] private string sceneBeforeLearning = "Learning";
        [SerializeField] private string sceneAfterLearning = "DungeonTest";
        [SerializeField] private string returnSpawnId = "portal";
        [SerializeField] private TransitionType transition = TransitionType.Fade;

        /// <summary>
        /// Set after the first request, so later trigger entries on this portal send nothing more.
        /// </summary>
        private bool _consumed;

        private void OnTriggerEnter(Collider other)
        {
            if (_consumed) return;

            var link = other.GetComponentInParent<EntityLink>();
            if (!link || link.Faction != EntityFaction.Player) return;

            Saves.Saves.EnsureInitialized();

            var entity = World.Default.CreateEntity();
            ref var request = ref World.Default.GetStash<SceneTransitionRequest>().Add(entity);
            // E.g. learningCompleted false sends the player to sceneBeforeLearning, "Learning" by
            // default.
            request.SceneName = Saves.Saves.Data.learningCompleted ? sceneAfterLearning : sceneBeforeLearning;
            request.TransitionType = transition;
            request.SpawnPointId = returnSpawnId;

            _consumed = true;
        }
    }
}
