/*
 * Each update, drives the Animator of every entity that has animator, movement and jump
 * components. The "Speed" float is the horizontal length of the move vector. The "Jump" trigger
 * fires only on the update where the jump flag changes from false to true, found by comparing
 * against the flag saved on the animator component the update before.
 */
using Features.Animator.Components;
using Features.Jump;
using Features.Movement.Components;
using Scellecs.Morpeh;

namespace Features.Animator.Systems
{
    public class AnimatorSystem : ISystem
    {
        public World World { get; set; }

        private Filter _filter;
        private Stash<AnimatorComponent> _animatorStash;
        private Stash<MovementComponent> _movementStash;
        private Stash<JumpComponent> _jumpStash;

        public void OnAwake()
        {
            _filter = World.Filter
                .With<AnimatorComponent>()
                .With<MovementComponent>()
                .With<JumpComponent>()
                .Build();

            _animatorStash = World.GetStash<AnimatorComponent>();
            _movementStash = World.GetStash<MovementComponent>();
            _jumpStash = World.GetStash<JumpComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var animatorComp = ref _animatorStash.Get(entity);
                ref var movementComp = ref _movementStash.Get(entity);
                ref var jumpComp = ref _jumpStash.Get(entity);
                var animator = animatorComp.Animator;
                
                // Skips entities whose Animator is unset or destroyed; their saved jump flag is
                // then left as it was.
                if (animator == null) continue;
                
                // Ignores vertical movement: a move vector of (3, 5, 4) gives a Speed of 5.
                float speed = new UnityEngine.Vector2(movementComp.MoveVector.x, movementComp.MoveVector.z).magnitude;
                animator.SetFloat("Speed", speed);
                
                if (jumpComp.HasJumped && !animatorComp.PrevHasJumped)
                {
                    animator.SetTrigger("Jump");
                }
                
                // Saved after the trigger check, so the next update compares against this update's
                // value. Without this line the stored flag would stay false, and the trigger would
                // fire on every update while HasJumped is true.
                animatorComp.PrevHasJumped = jumpComp.HasJumped;
            }
        }

        public void Dispose() { }
    }
}
