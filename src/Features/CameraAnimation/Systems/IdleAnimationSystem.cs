/*
 * Keeps a vertical bob running on each entity whose idle animation is active. When no tween is
 * alive, it starts an endless yoyo tween from the current height up by the amplitude and stores it
 * on the component. Dispose stops every such tween still running.
 */
using Features.CameraAnimation.Components;
using Features.Character.Components;
using Scellecs.Morpeh;
using PrimeTween;
using UnityEngine;

namespace Features.CameraAnimation.Systems
{
    public class IdleAnimationSystem : ISystem
    {
        public World World { get; set; }

        private Filter _filter;
        private Stash<IdleAnimationComponent> _idleStash;
        private Stash<TransformComponent> _transformStash;

        public void OnAwake()
        {
            _filter = World.Filter
                .With<IdleAnimationComponent>()
                .With<TransformComponent>()
                .Build();

            _idleStash = World.GetStash<IdleAnimationComponent>();
            _transformStash = World.GetStash<TransformComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var idle = ref _idleStash.Get(entity);

                if (idle.Active && !idle.Tween.isAlive)
                {
                    var transform = _transformStash.Get(entity).Transform;
                    // The base height is read when the tween starts, so a restarted tween bobs
                    // around wherever the object is at that moment. For example, at y 2 with
                    // amplitude 0.1 it moves between 2 and 2.1.
                    float initialY = transform.position.y;

                    // A cycle count of -1 means endless. Active is only checked before starting,
                    // so setting it false does not stop a tween that is already running.
                    idle.Tween = Tween.PositionY(transform, initialY + idle.Amplitude, idle.Duration, Ease.InOutSine, -1, CycleMode.Yoyo);
                }
            }
        }

        public void Dispose()
        {
            // Guards against Dispose running before OnAwake has built the filter and stash.
            if (_filter == null || _idleStash == null) return;
            
            foreach (var entity in _filter)
            {
                if (_idleStash.Has(entity))
                {
                    ref var idle = ref _idleStash.Get(entity);
                    if (idle.Tween.isAlive)
                    {
                        idle.Tween.Stop();
                    }
                }
            }
        }
    }
}
