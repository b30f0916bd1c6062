// Stand-in for the PrimeTween package: Tween, Ease and CycleMode, written from the callers in src/.
using System;
using UnityEngine;

namespace PrimeTween
{
    /// <summary>
    /// PrimeTween's Ease has many more members than these six; here Default and OutQuad share one
    /// curve.
    /// </summary>
    public enum Ease { Default, Linear, OutQuad, InBack, InOutSine, InCubic }

    /// <summary>
    /// PrimeTween's CycleMode also has Incremental and Rewind; only Restart and Yoyo exist here.
    /// </summary>
    public enum CycleMode { Restart, Yoyo }

    /// <summary>A handle on a running tween; default(Tween) is never alive.</summary>
    public readonly struct Tween
    {
        internal readonly TweenData data;

        internal Tween(TweenData data) { this.data = data; }

        public bool isAlive => data != null && data.alive;

        /// <summary>Kills the tween where it is, without completing it.</summary>
        public void Stop()
        {
            if (data != null) data.alive = false;
        }

        public static Tween PositionY(Transform target, float endValue, float duration, Ease ease = Ease.Default, int cycles = 1, CycleMode cycleMode = CycleMode.Restart)
        {
            float start = 0f;
            return Create(target, duration, ease, cycles, cycleMode,
                () => start = target.position.y,
                k =>
                {
                    var p = target.position;
                    p.y = start + (endValue - start) * k;
                    target.position = p;
                });
        }

        public static Tween Position(Transform target, Vector3 endValue, float duration, Ease ease = Ease.Default, int cycles = 1, CycleMode cycleMode = CycleMode.Restart)
        {
            var start = Vector3.zero;
            return Create(target, duration, ease, cycles, cycleMode,
                () => start = target.position,
                k => target.position = start + (endValue - start) * k);
        }

        public static Tween Rotation(Transform target, Quaternion endValue, float duration, Ease ease = Ease.Default, int cycles = 1, CycleMode cycleMode = CycleMode.Restart)
        {
            var start = Quaternion.identity;
            return Create(target, duration, ease, cycles, cycleMode,
                () => start = target.rotation,
                k => target.rotation = Quaternion.Slerp(start, endValue, k));
        }

        /// <summary>Euler angles from startValue to endValue component by component (no wrapping).</summary>
        public static Tween EulerAngles(Transform target, Vector3 startValue, Vector3 endValue, float duration, Ease ease = Ease.Default, int cycles = 1, CycleMode cycleMode = CycleMode.Restart)
        {
            return Create(target, duration, ease, cycles, cycleMode,
                () => { },
                k => target.eulerAngles = startValue + (endValue - startValue) * k);
        }

        public static Tween Scale(Transform target, Vector3 endValue, float duration, Ease ease = Ease.Default, int cycles = 1, CycleMode cycleMode = CycleMode.Restart)
        {
            var start = Vector3.one;
            return Create(target, duration, ease, cycles, cycleMode,
                () => start = target.localScale,
                k => target.localScale = start + (endValue - start) * k);
        }

        private static Tween Create(Transform target, float duration, Ease ease, int cycles, CycleMode cycleMode, Action readStart, Action<float> apply)
        {
            if (target == null) return default;
            var data = new TweenData
            {
                target = target,
                duration = Math.Max(0f, duration),
                ease = ease,
                cycles = cycles == 0 ? 1 : cycles,
                cycleMode = cycleMode,
                readStart = readStart,
                apply = apply,
            };
            // A standalone tween starts at once: it reads its start value now and the manager ticks it.
            data.Begin();
            PrimeTweenManager.Add(data);
            return new Tween(data);
        }
    }

    /// <summary>Common state of tweens and sequences that the manager ticks.</summary>
    internal abstract class TweenBase
    {
        internal bool alive = true;

        /// <summary>Advances by dt seconds; sets alive to false when done.</summary>
        internal abstract void Tick(float dt);
    }

    internal sealed class TweenData : TweenBase
    {
        internal Transform target;
        internal float duration;
        internal Ease ease;
        internal int cycles; // -1: forever
        internal CycleMode cycleMode;
        internal Action readStart;
        internal Action<float> apply;
        internal bool inSequence;
        internal bool started;
        private float elapsed;

        internal float TotalDuration => cycles < 0 ? float.PositiveInfinity : duration * cycles;

        internal bool TargetDestroyed => target == null;

        internal void Begin()
        {
            started = true;
            elapsed = 0f;
            readStart();
        }

        internal override void Tick(float dt)
        {
            SetTime(elapsed + dt);
        }

        /// <summary>Moves the tween to `time` seconds since its start and applies the value there.</summary>
        internal void SetTime(float time)
        {
            if (!alive) return;
            if (TargetDestroyed)
            {
                alive = false;
                return;
            }
            elapsed = time;
            bool finished = elapsed >= TotalDuration;
            int cycle;
            float t;
            if (finished)
            {
                cycle = cycles - 1;
                t = 1f;
            }
            else if (duration <= 0f)
            {
                cycle = 0;
                t = 1f;
            }
            else
            {
                cycle = (int)(elapsed / duration);
                t = (elapsed - cycle * duration) / duration;
            }
            float k = Evaluate(ease, t);
            if (cycleMode == CycleMode.Yoyo && cycle % 2 == 1) k = 1f - k; // back again, same ease
            apply(k);
            if (finished) alive = false;
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InBack:
                    const float c1 = 1.70158f;
                    return (c1 + 1f) * t * t * t - c1 * t * t;
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1f) / 2f;
                case Ease.InCubic: return t * t * t;
                default: return 1f - (1f - t) * (1f - t); // OutQuad, PrimeTween's Default
            }
        }
    }
}
