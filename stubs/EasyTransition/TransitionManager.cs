// Stand-in for the EasyTransition package: TransitionManager, written from its callers in src/.
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace EasyTransition
{
    /// <summary>Plays no animation: logs the transition and loads the scene after the delay.</summary>
    public class TransitionManager : MonoBehaviour
    {
        private static TransitionManager instance;

        public static TransitionManager Instance()
        {
            if (instance == null)
            {
                var go = new GameObject("TransitionManager");
                instance = go.AddComponent<TransitionManager>();
                DontDestroyOnLoad(go);
            }
            return instance;
        }

        public void Transition(string sceneName, TransitionSettings transition, float startDelay)
        {
            Debug.Log($"[TransitionManager] {(transition != null ? transition.name : "none")} -> {sceneName}");
            if (startDelay <= 0f)
                SceneManager.LoadScene(sceneName);
            else
                StartCoroutine(LoadAfter(sceneName, startDelay));
        }

        private static IEnumerator LoadAfter(string sceneName, float delay)
        {
            yield return new WaitForSecondsRealtime(delay);
            SceneManager.LoadScene(sceneName);
        }
    }
}
