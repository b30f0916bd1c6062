/*
 * A fixed-step system that writes MovementComponent.MoveVector into the Rigidbody's linear
 * velocity for every moving entity without the player tag. The velocity is set outright each step
 * rather than added, so it replaces any other velocity on the body.
 */
using Configs;
using Features.Movement.Components;
using GlobalTags;
using Scellecs.Morpeh;
using Unity.IL2CPP.CompilerServices;
using IFixedSystem = Scellecs.Morpeh.IFixedSystem;

namespace Features.Movement.Systems
{
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]
    public class RigidbodyMovementSystem : IFixedSystem
    {
        public World World { get; set; }

        private Filter                          _filter;
        
        private Stash<MovementComponent>        _movementStash;
        private Stash<RigidbodyComponent>       _rigidbodyStash;
        private readonly WorldSettingsSo        _worldSettings;

        public RigidbodyMovementSystem(WorldSettingsSo worldSettings)
        {
            _worldSettings = worldSettings;
        }

        public void OnAwake()
        {
            _filter                             = World.Filter
                .With<MovementComponent>()
                .With<RigidbodyComponent>()
                .Without<PlayerTag>()
                .Build();

            _movementStash                      = World.GetStash<MovementComponent>();
            _rigidbodyStash                     = World.GetStash<RigidbodyComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var movement = ref _movementStash.Get(entity);
                // A copy of the component is enough, because Value refers to the Rigidbody itself.
                var rb = _rigidbodyStash.Get(entity);
                
                // MoveVector is scaled by 15, so (1, 0, 0.5) gives a velocity of (15, 0, 7.5).
                rb.Value.linearVelocity = movement.MoveVector * 15;
            }
        }

        public void Dispose()
        {
        }
    }
}
