/*
 * Turns look input into yaw and pitch every frame for each entity that has both a look-input and a
 * rotation component, scaling by a fixed sensitivity and the frame time, then clamping pitch to
 * ±89.
 */
using Features.Input.Components;
using Features.Rotation.Components;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Rotation.Systems
{
    public class RotationSystem : ISystem
    {
        public World World { get; set; }

        private Filter _playerFilter;

        private const float Sensitivity = 15f;

        public void OnAwake()
        {
            _playerFilter = World.Filter
                .With<InputLookComponent>()
                .With<RotationComponent>()
                .Build();
        }
        
        private Stash<InputLookComponent> _inputLookStash;
        
        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _playerFilter)
            {
                ref var input = ref World.GetStash<InputLookComponent>().Get(entity);
                ref var rotation = ref World.GetStash<RotationComponent>().Get(entity);

                // Scaling by deltaTime keeps turning speed independent of frame rate; e.g.
                // LookVector.x of 2 at deltaTime 0.02 adds 2 × 15 × 0.02 = 0.6 to Yaw, and a
                // positive y lowers Pitch.
                rotation.Yaw += input.LookVector.x * Sensitivity * deltaTime;
                rotation.Pitch -= input.LookVector.y * Sensitivity * deltaTime;
                rotation.Pitch = Mathf.Clamp(rotation.Pitch, -89f, 89f);
            }
        }

        public void Dispose()
        {
        }
    }
}
