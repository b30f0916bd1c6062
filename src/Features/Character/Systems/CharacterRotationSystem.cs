/*
 * Sets rotations each update from movement and rotation components. A player's body turns smoothly
 * toward its horizontal world move direction, and the first player-target transform takes that
 * player's pitch and yaw. Entities that have rotation data but are not players snap to their yaw,
 * with pitch and roll set to zero.
 */
using GlobalTags;
using Features.Character.Components;
using Features.Movement.Components;
using Features.Rotation.Components;
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Character.Systems
{
    public class CharacterRotationSystem : ISystem
    {
        public World World { get; set; }
        private Filter _playerFilter;
        private Filter _otherFilter;
        private Filter _playerTargetFilter;

        private Stash<RotationComponent> _rotationStash;
        private Stash<TransformComponent> _transformStash;
        private Stash<MovementComponent> _movementStash;

        private const float TurnSpeed = 12f;

        public void OnAwake()
        {
            _playerFilter = World.Filter
                .With<PlayerTag>()
                .With<RotationComponent>()
                .With<TransformComponent>()
                .With<MovementComponent>()
                .Build();

            _otherFilter = World.Filter
                .With<RotationComponent>()
                .With<TransformComponent>()
                .Without<PlayerTag>()
                .Build();

            _playerTargetFilter = World.Filter
                .With<PlayerTargetTag>()
                .With<TransformComponent>()
                .Build();

            _rotationStash = World.GetStash<RotationComponent>();
            _transformStash = World.GetStash<TransformComponent>();
            _movementStash = World.GetStash<MovementComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _playerFilter)
            {
                ref var transfComp = ref _transformStash.Get(entity);
                ref var movementComp = ref _movementStash.Get(entity);
                ref var rotationComp = ref _rotationStash.Get(entity);

                var moveDir = movementComp.CurrentWorldMoveDirection;
                // Flattening keeps the body upright. The threshold ignores near-zero movement, so
                // the last facing is kept while standing still.
                moveDir.y = 0f;

                if (moveDir.sqrMagnitude > 0.0001f)
                {
                    var targetRotation = Quaternion.LookRotation(moveDir.normalized);
                    // The Slerp factor is deltaTime × 12. At 60 fps that is 0.2, so the body
                    // covers a fifth of the remaining angle each frame. Slerp clamps the factor to
                    // 1, so below 12 fps the body snaps straight to the target.
                    transfComp.Transform.rotation = Quaternion.Slerp(transfComp.Transform.rotation, targetRotation, deltaTime * TurnSpeed);
                }

                // Only the first player target is rotated, once per player, so with several
                // players the last one processed sets its rotation.
                foreach (var targetEnt in _playerTargetFilter)
                {
                    ref var targetTransf = ref _transformStash.Get(targetEnt);
                    targetTransf.Transform.rotation = Quaternion.Euler(rotationComp.Pitch, rotationComp.Yaw, 0f);
                    break;
                }
            }

            // Covers every non-player entity with rotation and transform components. Only yaw is
            // applied.
            foreach (var entity in _otherFilter)
            {
                ref var rotationComp = ref _rotationStash.Get(entity);
                ref var transfComp = ref _transformStash.Get(entity);
                transfComp.Transform.rotation = Quaternion.Euler(0f, rotationComp.Yaw, 0f);
            }
        }

        public void Dispose() { }
    }
}
