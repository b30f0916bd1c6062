/*
 * Rotates a player-target transform by look input within fixed yaw and pitch limits. Yaw and pitch
 * accumulate in RaycastLookComponent and are clamped to the ranges in the settings. Each update
 * they are applied as an offset on top of InitialRotation.
 */
using Configs;
using Features.Character.Components;
using Features.Input.Components;
using Features.Raycast.Components;
using GlobalTags;
using Scellecs.Morpeh;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;
using ISystem = Scellecs.Morpeh.ISystem;

namespace Features.Raycast.Systems
{
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]
    public class RaycastRotationSystem : ISystem
    {
        public World World { get; set; }

        private Filter _filter;

        private Stash<RaycastLookComponent> _lookStash;
        private Stash<InputLookComponent> _inputStash;
        private Stash<TransformComponent> _transformStash;
        private readonly WorldSettingsSo _worldSettingsSo;

        public RaycastRotationSystem(WorldSettingsSo worldSettingsSo)
        {
            _worldSettingsSo = worldSettingsSo;
        }

        public void OnAwake()
        {
            _filter = World.Filter
                .With<PlayerTargetTag>()
                .With<TransformComponent>()
                .With<InputLookComponent>()
                .With<RaycastLookComponent>()
                .Build();
            
            _lookStash = World.GetStash<RaycastLookComponent>();
            _inputStash = World.GetStash<InputLookComponent>();
            _transformStash = World.GetStash<TransformComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var lookComponent = ref _lookStash.Get(entity);
                ref var input = ref _inputStash.Get(entity);
                ref var transformComponent = ref _transformStash.Get(entity);

                // Entities are skipped until Initialized is set, which leaves both angles and the
                // transform untouched.
                if (!lookComponent.Initialized) continue;
                
                lookComponent.CurrentYaw += input.LookVector.x * _worldSettingsSo.mainMenuSensitivity;
                // Pitch is subtracted so that positive vertical input lowers the Euler X angle,
                // which in Unity tilts the view upward.
                lookComponent.CurrentPitch -= input.LookVector.y * _worldSettingsSo.mainMenuSensitivity;

                // The clamped value is stored back, so input past a limit is discarded rather than
                // built up. With yaw limits (-30, 30), 35 becomes 30, and the first move back
                // responds at once. Each settings vector holds the minimum in x and the maximum in
                // y.
                lookComponent.CurrentYaw = Mathf.Clamp(lookComponent.CurrentYaw, _worldSettingsSo.yaw.x, _worldSettingsSo.yaw.y);
                lookComponent.CurrentPitch = Mathf.Clamp(lookComponent.CurrentPitch, _worldSettingsSo.pitch.x, _worldSettingsSo.pitch.y);

                var rotation = lookComponent.InitialRotation *
                               Quaternion.Euler(lookComponent.CurrentPitch, lookComponent.CurrentYaw, 0);
                
                transformComponent.Transform.rotation = rotation;
            }
        }

        public void Dispose() {}
    }
}
