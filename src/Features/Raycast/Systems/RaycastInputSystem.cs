/*
 * Feeds the UI action map into entities that have look input and the player-target tag. Each
 * update, the look vector is overwritten with the UI Look value, and a UI Click adds a ClickEvent
 * that RaycastSystem uses and then removes. It works like InputSystem but reads the UI map instead
 * of Gameplay.
 */
using Features.Input.Components;
using GlobalTags;
using Scellecs.Morpeh;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;
using ISystem = Scellecs.Morpeh.ISystem;

namespace Features.Raycast.Systems
{
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]
    public class RaycastInputSystem : ISystem
    {
        public World World { get; set; }
        
        private PlayerInputActions          _inputActions;
        private Filter                      _filter;
        
        private Stash<InputLookComponent> _inputLookStash;
        private Stash<Events.ClickEvent> _clickStash;
        
        public RaycastInputSystem(PlayerInputActions inputActions)
        {
            _inputActions = inputActions;
        }

        public void OnAwake()
        {
            _filter             = World.Filter
                                       .With<InputLookComponent>()
                                       .With<PlayerTargetTag>()
                                       .Build();
            _clickStash         = World.GetStash<Events.ClickEvent>();
            _inputLookStash     = World.GetStash<InputLookComponent>();
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var inputLookComponent = ref _inputLookStash.Get(entity);
                // The value is stored unscaled; RaycastRotationSystem applies mainMenuSensitivity.
                inputLookComponent.LookVector = _inputActions.UI.Look.ReadValue<Vector2>();
                
                // The Has check keeps at most one pending click per entity until RaycastSystem
                // clears it.
                if (_inputActions.UI.Click.WasPerformedThisFrame() && !_clickStash.Has(entity))
                {
                    _clickStash.Add(entity);
                }
            }
        }

        public void Dispose()
        {
            // This only drops the reference; the shared action asset itself is left as it is.
            _inputActions       = null;
        }
    }
}
