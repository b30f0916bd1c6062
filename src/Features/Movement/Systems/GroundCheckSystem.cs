/*
 * Mirrors each character's Controller.isGrounded flag into a GroundedTag component once per
 * update; the jump, gravity and movement systems read that tag. The tag is added only when it is
 * missing and removed only when it is present, so it is never added twice or removed when absent.
 */
using Features.Character.Components;
using GlobalTags;
using Scellecs.Morpeh;
using Unity.IL2CPP.CompilerServices;
using ISystem = Scellecs.Morpeh.ISystem;

namespace Features.Movement.Systems
{
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]
    public class GroundCheckSystem : ISystem
    {
        public World World { get; set; }
        
        private Filter _filter;
        
        private Stash<CharacterComponent>                   _characterStash;
        private Stash<GroundedTag>                          _groundedTagStash;
        
        public void OnAwake()
        {
            _filter = World.Filter
                .With<CharacterComponent>()
                .Build();
            
            _groundedTagStash = World.GetStash<GroundedTag>();
            _characterStash = World.GetStash<CharacterComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var characterComponent = ref _characterStash.Get(entity);
                // isGrounded reports contact from the controller's most recent Move call. The tag
                // therefore reflects the previous move, not the velocity set this frame.
                bool isGrounded = characterComponent.Controller.isGrounded;

                if (isGrounded)
                {
                    if (!_groundedTagStash.Has(entity))
                    {
                        _groundedTagStash.Add(entity);
                    }
                }
                else
                {
                    // A tag stripped elsewhere, for example by JumpSystem, is re-added on the next
                    // update where the flag is true.
                    if (_groundedTagStash.Has(entity))
                    {
                        _groundedTagStash.Remove(entity);
                    }
                }
            }
        }

        public void Dispose() { }
    }
}
