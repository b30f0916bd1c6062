/*
 * Copies the Gameplay action map's state into every entity that has move input, look input and the
 * player tag, once per update. Move and look vectors are overwritten each frame. Button presses
 * become event components (jump, dash, key, cast, prepare, click) that later systems read and
 * remove. Each event is added only when it is absent, so a press that no system has consumed yet
 * is not stacked. OnAwake caches the filter and stashes, and also queues one background-music
 * request.
 */
using Configs;
using Features.Audio.Requests;
using Features.Input.Components;
using Features.Input.Events;
using Features.Raycast.Events;
using Features.Spells.Components;
using GlobalTags;
using Scellecs.Morpeh;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;
using ISystem = Scellecs.Morpeh.ISystem;

namespace Features.Input.Systems
{
    /// <summary>
    /// These attributes make IL2CPP skip null, array-bounds and divide-by-zero checks in this
    /// class, so OnAwake must have set every stash before OnUpdate runs.
    /// </summary>
    [Il2CppSetOption(Option.NullChecks, false)]
    [Il2CppSetOption(Option.ArrayBoundsChecks, false)]
    [Il2CppSetOption(Option.DivideByZeroChecks, false)]
    public class InputSystem : ISystem
    {
        public World World { get; set; }

        /// <summary>
        /// The constructor passes in this shared action asset; this system only reads it, and drops
        /// the reference in Dispose.
        /// </summary>
        private PlayerInputActions                    _inputActions;
        private Filter                                _filter;
        
        private Stash<InputMoveComponent>             _inputMoveStash;
        private Stash<InputLookComponent>             _inputLookStash;
        private Stash<JumpEvent>                      _jumpEventStash;
        private Stash<DashEvent>                      _dashEventStash;
        private Stash<PrepareSpellEvent>              _prepareSpellEventStash;
        private Stash<CastSpellEvent>                 _castSpellEventStash;
        private Stash<SilenceComponent>               _silenceComponentStash;
        private Stash<KeyEvent>                       _keyEventStash;
        private Stash<ClickEvent>                     _clickStash;

        public InputSystem(PlayerInputActions inputActions)
        {
            _inputActions                       = inputActions;
        }

        public void OnAwake()
        {
            _filter                             = World.Filter
                .With<InputMoveComponent>()
                .With<InputLookComponent>()
                .With<PlayerTag>()
                .Build();
            
            _inputLookStash                     = World.GetStash<InputLookComponent>();
            _inputMoveStash                     = World.GetStash<InputMoveComponent>();
            _jumpEventStash                     = World.GetStash<JumpEvent>();
            _dashEventStash                     = World.GetStash<DashEvent>();
            _prepareSpellEventStash             = World.GetStash<PrepareSpellEvent>();
            _castSpellEventStash                = World.GetStash<CastSpellEvent>();
            _silenceComponentStash              = World.GetStash<SilenceComponent>();
            _keyEventStash                      = World.GetStash<KeyEvent>();
            _clickStash                         = World.GetStash<ClickEvent>();
            
            // A separate entity carries the audio request, so the game track is requested once
            // each time this system wakes, at half volume and normal pitch.
            var backgroundMusicEntity = World.CreateEntity();
            World.GetStash<Play2DAudioRequest>().Add(backgroundMusicEntity, new Play2DAudioRequest
            {
                Type = Configs.AudioType.Game,
                Volume = 0.5f,
                Pitch = 1f,
            });
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var entity in _filter)
            {
                ref var inputMove = ref _inputMoveStash.Get(entity);
                ref var inputLook = ref _inputLookStash.Get(entity);
                
                // These are raw values with no smoothing; MovementSystem later turns MoveVector
                // into horizontal velocity.
                inputMove.MoveVector = _inputActions.Gameplay.Move.ReadValue<Vector2>();
                inputLook.LookVector = _inputActions.Gameplay.Look.ReadValue<Vector2>();

                // WasPerformedThisFrame is true only in the frame the action fires, so holding a
                // button adds the event once. The Has check leaves an unconsumed JumpEvent in
                // place; JumpSystem removes it when it buffers the jump.
                if (_inputActions.Gameplay.Jump.WasPerformedThisFrame() && !_jumpEventStash.Has(entity))
                {
                    _jumpEventStash.Add(entity);
                }
                
                if (_inputActions.Gameplay.Dash.WasPerformedThisFrame() && !_dashEventStash.Has(entity))
                {
                    _dashEventStash.Add(entity);
                }
                
                if (_inputActions.Gameplay.AnyKey.WasPerformedThisFrame() && !_keyEventStash.Has(entity))
                {
                    // activeControl is the control that triggered the action. Its display name is
                    // cut to its first character, so a name such as "Enter" yields 'E'. A null
                    // control or an empty name produces no event.
                    var control = _inputActions.Gameplay.AnyKey.activeControl;
                    if (control != null && !string.IsNullOrEmpty(control.displayName))
                    {
                        _keyEventStash.Add(entity).KeyChar = control.displayName[0];
                    }
                }

                if (_inputActions.Gameplay.CastSpell.WasPerformedThisFrame() && !_castSpellEventStash.Has(entity))
                {
                    _castSpellEventStash.Add(entity);
                }
                
                if (_inputActions.Gameplay.PrepareSpell.WasPerformedThisFrame() && !_prepareSpellEventStash.Has(entity))
                {
                    _prepareSpellEventStash.Add(entity);
                }

                if (_inputActions.Gameplay.Click.WasPerformedThisFrame() && !_clickStash.Has(entity))
                {
                    _clickStash.Add(entity);
                }
            }
        }

        public void Dispose()
        {
            _inputActions                       = null;
        }
    }
}
