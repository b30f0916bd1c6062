// Stand-in for the PrimeTween package: the manager that ticks tweens and sequences each frame, written from the callers in src/.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrimeTween
{
    /// <summary>Made on the first tween and kept across scenes; ticks everything with scaled time in its Update.</summary>
    public sealed class PrimeTweenManager : MonoBehaviour
    {
        private static PrimeTweenManager instance;
        private readonly List<TweenBase> animations = new List<TweenBase>();

        internal static void Add(TweenBase animation)
        {
            if (instance == null)
            {
                var go = new GameObject("PrimeTweenManager");
                instance = go.AddComponent<PrimeTweenManager>();
                DontDestroyOnLoad(go);
            }
            instance.animations.Add(animation);
        }

        private void Update()
        {
            float dt = Time.deltaTime;
            // Tweens made by callbacks during this tick start on the next one.
            foreach (var animation in animations.ToArray())
            {
                if (!animation.alive || animation is TweenData tween && tween.inSequence) continue;
                try
                {
                    animation.Tick(dt);
                }
                catch (Exception e)
                {
                    Debug.LogException(e); // a throwing callback must not stop the other tweens
                }
            }
            animations.RemoveAll(a => !a.alive || a is TweenData t && t.inSequence);
        }

        private void OnDestroy()
        {
            foreach (var animation in animations) animation.alive = false;
            animations.Clear();
            if (instance == this) instance = null;
        }
    }
}
