/*
 * ECS component that links an entity to its Unity Animator. It also keeps the previous update's
 * jump flag, so a new jump can be told apart from a continuing one.
 */
using Scellecs.Morpeh;
using UnityEngine;

namespace Features.Animator.Components
{
    public struct AnimatorComponent : IComponent
    {
        private UnityEngine.Animator _animator;
        public bool PrevHasJumped;

        public UnityEngine.Animator Animator
        {
            readonly get => _animator;
            set => _animator = value;
        }
    }
}
