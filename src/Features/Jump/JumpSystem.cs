/*
 * Turns JumpEvent presses into upward velocity on MovementComponent, using a jump buffer and
 * coyote time. A press sets a buffer timer, and standing on ground (GroundedTag) refreshes the
 * coyote timer. A jump fires when both timers are positive and the entity has not jumped since it
 * last stood on ground.
 */
using Configs;
using Features.Input.Events;
using Features.Movement.Components;
using GlobalTags;
using Scellecs.Morpeh;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;
using ISystem = Scellecs.Morpeh.ISystem;

namespace Features.Jump
{
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]
    public class JumpSystem : ISystem
    {
        public World World { get; set; }
        
        private Filter _filter;
        
        private Stash<JumpComponent> _jumpStash;
        private Stash<MovementComponent> _movementStash;
        private Stash<JumpEvent>  _jumpEventStash;
        private Stash<GroundedTag> _groundedTagStash;
        private readonly WorldSettingsSo _worldSettings;

        public JumpSystem(WorldSettingsSo worldSettings)
        {
            _worldSettings = worldSettings;
        }

        public void OnAwake()
        {
            _filter = World.Filter
                .With<JumpComponent>()
                .With<MovementComponent>()
                .Build();
            
            _jumpStash = World.GetStash<JumpComponent>();
            _movementStash = World.GetStash<MovementComponent>();
            _jumpEventStash = World.GetStash<JumpEvent>();
            _groundedTagStash = World.GetStash<GroundedTag>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var jump = ref _jumpStash.Get(entity);
                ref var movement = ref _movementStash.Get(entity);
                bool isGrounded = _groundedTagStash.Has(entity);
                
                if (_jumpEventStash.Has(entity))
                {
                    // The event is consumed here and only the timer remembers it, so a press made
                    // up to jumpBufferTime before landing still jumps. For example, with a 0.1 s
                    // buffer, a press 0.05 s early leaves 0.05 s on the landing frame. Timers may
                    // dip slightly below zero, and the > 0 tests treat that as expired.
                    jump.JumpBufferTimer = _worldSettings.jumpBufferTime;
                    _jumpEventStash.Remove(entity);
                }
                else if (jump.JumpBufferTimer > 0)
                {
                    jump.JumpBufferTimer -= deltaTime;
                }

                // Coyote Timer
                if (isGrounded)
                {
                    jump.CoyoteTimer = _worldSettings.coyoteTime;
                    // Landing re-arms the jump by clearing HasJumped.
                    jump.HasJumped = false;
                }
                else if (jump.CoyoteTimer > 0)
                {
                    jump.CoyoteTimer -= deltaTime;
                }

                if (jump.JumpBufferTimer > 0 && jump.CoyoteTimer > 0 && !jump.HasJumped)
                {
                    // Рассчитываем начальную скорость, которая нужна для достижения заданной высоты
                    float jumpVelocity = Mathf.Sqrt(2f * _worldSettings.gravity * _worldSettings.maxJumpHeight);
                    
                    movement.MoveVector.y = jumpVelocity;
                    
                    jump.HasJumped = true;
                    jump.CoyoteTimer = 0f;
                    jump.JumpBufferTimer = 0f;

                    if (isGrounded)
                    {
                        // Dropping the tag at once lets later readers in this frame treat the
                        // entity as airborne. Otherwise GravitySystem's grounded branch would
                        // overwrite the new upward y with -2. GroundCheckSystem sets the tag again
                        // from the controller.
                        _groundedTagStash.Remove(entity);
                    }
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
