// Stand-in for the Input System's controls (InputControl, ButtonControl, KeyControl, Vector2Control), written from their callers.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        protected InputControl(string name, string displayName)
        {
            this.name = name;
            this.displayName = displayName;
        }

        public string name { get; }
        public string displayName { get; }

        public override string ToString() => name;
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl
    {
        private bool _held;          // the state the host set
        private bool _pressedSince;  // a press happened since the last InputSystem.Update
        private bool _releasedSince; // a release happened since the last InputSystem.Update

        public ButtonControl(string name, string displayName) : base(name, displayName) { }

        // Latched by InputSystem.Update at the start of each frame.
        public bool isPressed { get; private set; }
        public bool wasPressedThisFrame { get; private set; }
        public bool wasReleasedThisFrame { get; private set; }

        public float ReadValue() => isPressed ? 1f : 0f;

        // Host-facing: the device state that the next InputSystem.Update latches.
        public void SetPressed(bool pressed)
        {
            if (pressed == _held) return;
            _held = pressed;
            if (pressed) _pressedSince = true;
            else _releasedSince = true;
        }

        internal void Latch()
        {
            isPressed = _held;
            wasPressedThisFrame = _pressedSince;
            wasReleasedThisFrame = _releasedSince;
            _pressedSince = _releasedSince = false;
        }

        internal void Reset()
        {
            _held = _pressedSince = _releasedSince = false;
            isPressed = wasPressedThisFrame = wasReleasedThisFrame = false;
        }
    }

    public class KeyControl : ButtonControl
    {
        public KeyControl(string name, string displayName) : base(name, displayName) { }
    }

    public class Vector2Control : InputControl
    {
        private Vector2 _value;

        public Vector2Control(string name, string displayName) : base(name, displayName) { }

        public Vector2 ReadValue() => _value;

        internal void Set(Vector2 value) { _value = value; }
    }
}
