/*
 * Applies vertical acceleration to MoveVector.y for every character that has movement. A grounded
 * entity that is not rising gets a fixed small downward speed instead of building up gravity. An
 * airborne one loses gravity × deltaTime each update, scaled by fallMultiplier while falling, so
 * it falls faster than it rises.
 */
using Configs;
using Features.Character.Components;
using Features.Movement.Components;
using GlobalTags;
using Scellecs.Morpeh;
using Unity.IL2CPP.CompilerServices;
using ISystem = Scellecs.Morpeh.ISystem;

namespace Features.Movement.Systems
{
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]
    public class GravitySystem : ISystem
    {
        public World World { get; set; }
        
        private Filter _filter;
        
        private Stash<GroundedTag> _groundedTagStash;
        private Stash<MovementComponent> _movementStash;
        private readonly WorldSettingsSo _worldSettings;

        public GravitySystem(WorldSettingsSo worldSettings)
        {
            _worldSettings = worldSettings;
        }

        public void OnAwake()
        {
            _filter = World.Filter
                .With<CharacterComponent>()
                .With<MovementComponent>()
                .Build();
            
            _groundedTagStash = World.GetStash<GroundedTag>();
            _movementStash = World.GetStash<MovementComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var movementComponent = ref _movementStash.Get(entity);
                
                if (_groundedTagStash.Has(entity) && movementComponent.MoveVector.y <= 0)
                {
                    // A fixed -2 instead of an accumulating value keeps y bounded while grounded.
                    // The y <= 0 test lets a fresh positive jump velocity through to the airborne
                    // branch.
                    movementComponent.MoveVector.y = -2f;
                    continue;
                }
                
                float gravityScale = _worldSettings.gravity;
                
                if (movementComponent.MoveVector.y < 0)
                {
                    // For example, with gravity 20, fallMultiplier 2, deltaTime 0.02 and y = -1, y
                    // becomes -1 - 0.8 = -1.8.
                    gravityScale *= _worldSettings.fallMultiplier;
                }
                
                movementComponent.MoveVector.y -= gravityScale * deltaTime;
            }
        }

        public void Dispose() { }
    }
}
