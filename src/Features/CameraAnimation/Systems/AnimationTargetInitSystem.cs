/*
 * At startup, turns the menu's player-target view into an ECS entity. The entity gets a transform,
 * look input, raycast look state and an active idle animation, and then the background music is
 * requested. If no target view is assigned, nothing is created, not even the music request.
 */
using Configs;
using GlobalTags;
using Features.Audio.Requests;
using Features.Camera.Views;
using Features.CameraAnimation.Components;
using Features.Character.Components;
using Features.Input.Components;
using Features.Raycast.Components;
using Scellecs.Morpeh;

namespace Features.CameraAnimation.Systems
{
    public class AnimationTargetInitSystem : IInitializer
    {
        public World World { get; set; }
        private readonly PlayerTargetView _targetView;
        private readonly WorldSettingsSo _settings;
        
        public AnimationTargetInitSystem(PlayerTargetView targetView, WorldSettingsSo worldSettings)
        {
            _targetView = targetView;
            _settings = worldSettings;
        }

        public void OnAwake()
        {
            if (!_targetView) return;
            
            var entity = World.CreateEntity();

            // Регистрация Unity-состояния
            World.GetStash<TransformComponent>().Add(entity).Transform = _targetView.transform;
            World.GetStash<PlayerTargetTag>().Add(entity);
            World.GetStash<InputLookComponent>().Add(entity);

            ref var raycastLook = ref World.GetStash<RaycastLookComponent>().Add(entity);
            // Saves the view's rotation in the scene as the reference facing.
            // StartingAnimationSystem reads it later to aim its fly-through.
            raycastLook.InitialRotation = _targetView.transform.rotation;
            raycastLook.Initialized = true;

            ref var idle = ref World.GetStash<IdleAnimationComponent>().Add(entity);
            idle.Active = true;
            // Amplitude and duration come from world settings. IdleAnimationSystem starts the
            // tween on its first update, because no tween is alive yet.
            idle.Amplitude = _settings.idleAmplitude;
            idle.Duration = _settings.idleDuration;
            
            var backgroundMusicEntity = World.CreateEntity();
            // A one-shot request that AudioSystem consumes. Volume and pitch of 1 override the
            // entry's own values because both are above zero.
            World.GetStash<Play2DAudioRequest>().Add(backgroundMusicEntity, new Play2DAudioRequest
            {
                Type = AudioType.Background,
                Volume = 1,
                Pitch = 1,
            });
        }

        public void Dispose() { }
    }
}
