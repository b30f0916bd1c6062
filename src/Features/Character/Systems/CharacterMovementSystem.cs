/*
 * Moves every entity that has both a character and a movement component once per update. Its
 * movement vector goes to the character's controller, scaled by frame time and a per-entity
 * modifier.
 */
using Features.Character.Components;
using Features.Movement.Components;
using Scellecs.Morpeh;

namespace Features.Character.Systems
{
    public class CharacterMovementSystem : ISystem
    {
        public World World { get; set; }
        
        private Filter _filter;

        private Stash<CharacterComponent> _characterStash;
        private Stash<MovementComponent> _movementStash;

        public void OnAwake()
        {
            _filter = World.Filter
                .With<CharacterComponent>()
                .With<MovementComponent>()
                .Build();
            
            _characterStash = World.GetStash<CharacterComponent>();
            _movementStash = World.GetStash<MovementComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (Entity characterEntity in _filter)
            {
                ref CharacterComponent characterComponent = ref _characterStash.Get(characterEntity);
                ref MovementComponent movementComponent = ref _movementStash.Get(characterEntity);
                // Scaling by deltaTime makes MoveVector a per-second velocity. For example, (0, 0,
                // 5) with deltaTime 0.02 and MoveModifier 1.5 moves the controller by (0, 0, 0.15)
                // this frame.
                characterComponent.Controller.Move(movementComponent.MoveVector * deltaTime * movementComponent.MoveModifier);
            }
        }

        public void Dispose()
        {
        }
    }
}
