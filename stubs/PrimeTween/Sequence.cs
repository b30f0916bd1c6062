// Stand-in for the PrimeTween package: Sequence (Group, Chain, InsertCallback, OnComplete), written from the callers in src/.
using System;
using System.Collections.Generic;

namespace PrimeTween
{
    /// <summary>A handle on tweens and callbacks laid out on one timeline.</summary>
    public readonly struct Sequence
    {
        internal readonly SequenceData data;

        private Sequence(SequenceData data) { this.data = data; }

        public static Sequence Create()
        {
            var data = new SequenceData();
            PrimeTweenManager.Add(data);
            return new Sequence(data);
        }

        /// <summary>Starts the tween together with the previous tween or group.</summary>
        public Sequence Group(Tween tween)
        {
            data.Add(tween.data, data.lastStart);
            return this;
        }

        /// <summary>Starts the tween when everything added before it has finished.</summary>
        public Sequence Chain(Tween tween)
        {
            data.Add(tween.data, data.duration);
            return this;
        }

        /// <summary>Calls callback when the sequence's time passes atTime.</summary>
        public Sequence InsertCallback(float atTime, Action callback)
        {
            data.callbacks.Add(new SequenceData.Callback { time = atTime, action = callback });
            data.duration = Math.Max(data.duration, atTime);
            return this;
        }

        public Sequence OnComplete(Action onComplete)
        {
            data.onComplete += onComplete;
            return this;
        }
    }

    internal sealed class SequenceData : TweenBase
    {
        internal sealed class Child
        {
            internal TweenData tween;
            internal float start;
        }

        internal sealed class Callback
        {
            internal float time;
            internal Action action;
            internal bool fired;
        }

        internal readonly List<Child> children = new List<Child>();
        internal readonly List<Callback> callbacks = new List<Callback>();
        internal Action onComplete;
        internal float lastStart;
        internal float duration;
        private float time;

        internal void Add(TweenData tween, float start)
        {
            if (tween == null || !tween.alive || tween.inSequence) return;
            // From now on the sequence drives the tween; it reads its start value when it starts.
            tween.inSequence = true;
            tween.started = false;
            children.Add(new Child { tween = tween, start = start });
            lastStart = start;
            duration = Math.Max(duration, start + tween.TotalDuration);
        }

        internal override void Tick(float dt)
        {
            time += dt;
            foreach (var child in children)
            {
                var tween = child.tween;
                if (!tween.alive || time < child.start) continue;
                if (tween.TargetDestroyed)
                {
                    Kill(); // a destroyed target stops its whole sequence, without completing it
                    return;
                }
                if (!tween.started) tween.Begin();
                tween.SetTime(time - child.start);
            }
            foreach (var callback in callbacks.ToArray())
            {
                if (!alive) return;
                if (callback.fired || time < callback.time) continue;
                callback.fired = true;
                callback.action?.Invoke();
            }
            if (alive && time >= duration)
            {
                alive = false;
                onComplete?.Invoke();
            }
        }

        private void Kill()
        {
            alive = false;
            foreach (var child in children) child.tween.alive = false;
        }
    }
}
