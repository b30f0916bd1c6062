/*
 * Turns 2D move input into horizontal velocity on MovementComponent for entities that have input,
 * movement and rotation. The input is smoothed into a local direction, rotated by the entity's
 * yaw, smoothed again in world space and scaled by speed. The x and z of MoveVector then ease
 * toward that target, while y is left to the jump and gravity systems.
 */
using Configs;
using Features.Input.Components;
using Features.Movement.Components;
using Features.Rotation.Components;
using GlobalTags;
using Scellecs.Morpeh;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;
using ISystem = Scellecs.Morpeh.ISystem;

namespace Features.Movement.Systems
{
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]
    public class MovementSystem : ISystem
    {
        public World World { get; set; }

        private Filter                          _filter;
        
        private Stash<InputMoveComponent>       _inputMoveStash;
        private Stash<MovementComponent>        _movementStash;
        private Stash<RotationComponent>        _rotationStash;
        private Stash<GroundedTag>              _groundedTagStash;
        private readonly WorldSettingsSo        _worldSettings;

        public MovementSystem(WorldSettingsSo worldSettings)
        {
            _worldSettings = worldSettings;
        }

        public void OnAwake()
        {
            _filter                             = World.Filter
                .With<InputMoveComponent>()
                .With<MovementComponent>()
                .With<RotationComponent>()
                .Build();

            _inputMoveStash                     = World.GetStash<InputMoveComponent>();
            _movementStash                      = World.GetStash<MovementComponent>();
            _rotationStash                      = World.GetStash<RotationComponent>();
            _groundedTagStash                   = World.GetStash<GroundedTag>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var input = ref _inputMoveStash.Get(entity);
                ref var movement = ref _movementStash.Get(entity);
                ref var rotation = ref _rotationStash.Get(entity);
                bool isGrounded  = _groundedTagStash.Has(entity);
                
                // Input (x, y) maps to local (x, 0, z). Normalizing makes diagonal moves as fast
                // as straight ones: (1, 1) becomes about (0.707, 0, 0.707), and zero input stays
                // zero.
                Vector3 targetLocalDir = new Vector3(input.MoveVector.x, 0, input.MoveVector.y).normalized;
                // This first smoothing always uses the ground tiltSpeed, even in the air.
                movement.CurrentMoveDirection = Vector3.Lerp(movement.CurrentMoveDirection, targetLocalDir, deltaTime * _worldSettings.tiltSpeed);

                Vector3 targetWorldDir = Quaternion.Euler(0, rotation.Yaw, 0) * movement.CurrentMoveDirection;

                // Each Lerp factor is deltaTime × rate, and Lerp clamps it to 0..1. For example,
                // acceleration 10 at deltaTime 0.02 moves velocity 20% of the remaining way each
                // update, and any factor ≥ 1 snaps straight to the target.
                float currentAcceleration = isGrounded ? _worldSettings.acceleration : _worldSettings.airAcceleration;
                float currentTiltSpeed = isGrounded ? _worldSettings.tiltSpeed : _worldSettings.airTiltSpeed;
                
                movement.CurrentWorldMoveDirection = Vector3.Lerp(movement.CurrentWorldMoveDirection, targetWorldDir, deltaTime * currentTiltSpeed);

                Vector3 finalTargetSpeed = movement.CurrentWorldMoveDirection * _worldSettings.speed;

                // MoveModifier is copied through unchanged for later readers of MovementComponent.
                movement.MoveModifier = input.MoveModifier;

                movement.MoveVector.x = Mathf.Lerp(movement.MoveVector.x, finalTargetSpeed.x, deltaTime * currentAcceleration);
                movement.MoveVector.z = Mathf.Lerp(movement.MoveVector.z, finalTargetSpeed.z, deltaTime * currentAcceleration);
            }
        }

        public void Dispose()
        {
        }
    }
}
