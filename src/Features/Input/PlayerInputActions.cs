// Stands for the class Unity generates from PlayerInputActions.inputactions, written compactly by hand.
using System;
using UnityEngine.InputSystem;

/// <summary>
/// Holds three action maps, none enabled here; Dispose only disables them, it does not dispose the
/// maps.
/// </summary>
public class PlayerInputActions : IDisposable
{
    public PlayerInputActions()
    {
        Gameplay = new GameplayActions(new InputActionMap("Gameplay"));
        UI = new UIActions(new InputActionMap("UI"));
        Special = new SpecialActions(new InputActionMap("Special"));
    }

    public GameplayActions Gameplay { get; }
    public UIActions UI { get; }
    public SpecialActions Special { get; }

    public void Disable()
    {
        Gameplay.Disable();
        UI.Disable();
        Special.Disable();
    }

    public void Dispose() => Disable();

    public class GameplayActions
    {
        private readonly InputActionMap _map;

        public GameplayActions(InputActionMap map)
        {
            _map = map;
            Move = map.AddAction("Move", InputActionType.Value);
            // WASD composite yields a Vector2; with the default mode W+D gives about (0.71, 0.71).
            Move.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/w")
                .With("Down", "<Keyboard>/s")
                .With("Left", "<Keyboard>/a")
                .With("Right", "<Keyboard>/d");
            Look = map.AddAction("Look", InputActionType.Value, "<Mouse>/delta");
            Jump = map.AddAction("Jump", InputActionType.Button, "<Keyboard>/space");
            Dash = map.AddAction("Dash", InputActionType.Button, "<Keyboard>/leftShift");
            // Any keyboard key triggers this, including space and left shift, so Jump and Dash
            // presses fire it too.
            AnyKey = map.AddAction("AnyKey", InputActionType.Button, "<Keyboard>/anyKey");
            // CastSpell and Click share the left mouse button, so one press triggers both actions.
            CastSpell = map.AddAction("CastSpell", InputActionType.Button, "<Mouse>/leftButton");
            PrepareSpell = map.AddAction("PrepareSpell", InputActionType.Button, "<Mouse>/rightButton");
            Click = map.AddAction("Click", InputActionType.Button, "<Mouse>/leftButton");
        }

        public InputAction Move { get; }
        public InputAction Look { get; }
        public InputAction Jump { get; }
        public InputAction Dash { get; }
        public InputAction AnyKey { get; }
        public InputAction CastSpell { get; }
        public InputAction PrepareSpell { get; }
        public InputAction Click { get; }

        public void Enable() => _map.Enable();
        public void Disable() => _map.Disable();
    }

    public class UIActions
    {
        private readonly InputActionMap _map;

        public UIActions(InputActionMap map)
        {
            _map = map;
            // Same controls as Gameplay Look and Click; with both maps enabled, one mouse input
            // drives both.
            Look = map.AddAction("Look", InputActionType.Value, "<Mouse>/delta");
            Click = map.AddAction("Click", InputActionType.Button, "<Mouse>/leftButton");
        }

        public InputAction Look { get; }
        public InputAction Click { get; }

        public void Enable() => _map.Enable();
        public void Disable() => _map.Disable();
    }

    public class SpecialActions
    {
        private readonly InputActionMap _map;

        /// <summary>
        /// No actions are added, so enabling this map reads no input.
        /// </summary>
        public SpecialActions(InputActionMap map) { _map = map; }

        public void Enable() => _map.Enable();
        public void Disable() => _map.Disable();
    }
}
