/*
 * Plays the main-menu start sequence when a starting-animation request appears. Each player target
 * stops idling, pulls back along its saved facing while turning to it, and then flies forward. One
 * second in, a circle-wipe transition to the lobby scene is requested. The request entity is
 * consumed at once, and the idle and raycast look components are removed from the target.
 */
using Configs;
using GlobalTags;
using Features.CameraAnimation.Components;
using Features.CameraAnimation.Requests;
using Features.Character.Components;
using Features.Raycast.Components;
using Features.Scene.Requests;
using PrimeTween;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.CameraAnimation.Systems
{
    public class StartingAnimationSystem : ISystem
    {
        public World World { get; set; }

        private Filter _requestFilter;
        private Filter _targetFilter;
        
        private Stash<IdleAnimationComponent> _idleStash;
        private Stash<RaycastLookComponent> _lookStash;
        private Stash<SceneTransitionRequest> _sceneStash;
        private Stash<TransformComponent> _transformStash;

        private readonly WorldSettingsSo _worldSettings;

        public StartingAnimationSystem(WorldSettingsSo worldSettings)
        {
            _worldSettings = worldSettings;
        }

        public void OnAwake()
        {
            _requestFilter = World.Filter
                .With<StartingAnimationRequest>()
                .Build();

            _targetFilter = World.Filter
                .With<PlayerTargetTag>()
                .With<TransformComponent>()
                .Build();

            _idleStash = World.GetStash<IdleAnimationComponent>();
            _lookStash = World.GetStash<RaycastLookComponent>();
            _sceneStash = World.GetStash<SceneTransitionRequest>();
            _transformStash = World.GetStash<TransformComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var reqEnt in _requestFilter)
            {
                World.RemoveEntity(reqEnt);

                foreach (var targetEnt in _targetFilter)
                {
                    if (_idleStash.Has(targetEnt))
                    {
                        ref var idle = ref _idleStash.Get(targetEnt);
                        if (idle.Tween.isAlive)
                        {
                            idle.Tween.Stop();
                        }
                        // Removing the component, not just stopping the tween, keeps
                        // IdleAnimationSystem from starting a new bob on the next update.
                        _idleStash.Remove(targetEnt);
                    }

                    var transf = _transformStash.Get(targetEnt).Transform;
                    Quaternion initialRot = transf.rotation;
                    // Prefers the rotation saved at init and falls back to the current one. The
                    // look component is then removed, so the saved rotation is used only once.
                    if (_lookStash.Has(targetEnt))
                    {
                        initialRot = _lookStash.Get(targetEnt).InitialRotation;
                        _lookStash.Remove(targetEnt);
                    }

                    var forward = initialRot * Vector3.forward;
                    // Example: facing +Z at z 0, with a backward distance of 2 and a forward
                    // distance of 10, the target moves to z -2 and then on to z 10.
                    var startPos = transf.position - forward * _worldSettings.startingBackwardDistance;
                    var endPos = transf.position + forward * _worldSettings.startingForwardDistance;

                    // The pull-back and the turn run together for 0.5 s, then the forward move
                    // runs for 1.2 s, so the sequence lasts 1.7 s.
                    var seq = Sequence.Create()
                        .Group(Tween.Position(transf, startPos, 0.5f, Ease.OutQuad))
                        .Group(Tween.Rotation(transf, initialRot, 0.5f, Ease.OutQuad))
                        .Chain(Tween.Position(transf, endPos, 1.2f, Ease.InCubic));
                    
                    // Fires at 1 s, which is 0.5 s into the forward move. The callback runs once
                    // per target, so several player targets would each request a transition.
                    seq.InsertCallback(1f, () =>
                    {
                        var transitionEnt = World.CreateEntity();
                        ref var transition = ref _sceneStash.Add(transitionEnt);
                        transition.SceneName = _worldSettings.lobbySceneName;
                        transition.TransitionType = TransitionType.CircleWipe;
                    });
                }
            }
        }
        
        public void Dispose() { }
    }
}
