// Stand-in for the Input System's InputAction, InputActionMap and their set-up API, written from their callers.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public class InputActionMap
    {
        public InputActionMap(string name) { this.name = name; }

        public string name { get; }
        public bool enabled { get; private set; }

        public void Enable() { enabled = true; }
        public void Disable() { enabled = false; }
    }

    public class InputAction
    {
        // A binding is a path ("<Keyboard>/w") or a composite whose parts are paths.
        internal sealed class Binding
        {
            public string path;
            public string composite;
            public readonly Dictionary<string, string> parts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        internal readonly List<Binding> bindings = new List<Binding>();

        /// <summary>
        /// The type argument is dropped, so every action here behaves the same whatever its
        /// InputActionType, unlike the Input System, where Button, Value and PassThrough actions
        /// act differently.
        /// </summary>
        internal InputAction(InputActionMap map, string name, InputActionType type)
        {
            actionMap = map;
            this.name = name;
        }

        public string name { get; }
        public InputActionMap actionMap { get; }
        public bool enabled => actionMap.enabled;

        // The control that drives the action now: a button pressed this frame, else one held, else a moving delta.
        public InputControl activeControl
        {
            get
            {
                if (!enabled) return null;
                InputControl held = null;
                foreach (InputControl control in BoundControls())
                {
                    if (control is ButtonControl button)
                    {
                        if (button.wasPressedThisFrame) return button;
                        if (button.isPressed && held == null) held = button;
                    }
                    else if (control is Vector2Control vector && vector.ReadValue() != Vector2.zero && held == null)
                    {
                        held = vector;
                    }
                }
                return held;
            }
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (!enabled || bindings.Count == 0) return default;
            object value = null;
            float best = -1f;
            foreach (Binding binding in bindings)
            {
                object v = ValueOf(binding, out float magnitude);
                if (v != null && magnitude > best) { value = v; best = magnitude; }
            }
            if (value == null) return default;
            if (value is TValue result) return result;
            throw new InvalidOperationException(
                $"Cannot read value of type '{typeof(TValue).Name}' from action '{name}' (its value is a {value.GetType().Name})");
        }

        public bool WasPerformedThisFrame()
        {
            if (!enabled) return false;
            foreach (InputControl control in BoundControls())
            {
                if (control is ButtonControl button && button.wasPressedThisFrame) return true;
                if (control is Vector2Control vector && vector.ReadValue() != Vector2.zero) return true;
            }
            return false;
        }

        private static object ValueOf(Binding binding, out float magnitude)
        {
            if (binding.composite != null)
            {
                // 2DVector: (right - left, up - down), not normalized
                var v = new Vector2(Part(binding, "Right") - Part(binding, "Left"), Part(binding, "Up") - Part(binding, "Down"));
                magnitude = v.magnitude;
                return v;
            }
            if (IsAnyKey(binding.path))
            {
                bool any = false;
                foreach (KeyControl key in Keyboard.current.allKeys) any |= key.isPressed;
                magnitude = any ? 1f : 0f;
                return magnitude;
            }
            InputControl control = Resolve(binding.path);
            if (control is ButtonControl button)
            {
                magnitude = button.ReadValue();
                return magnitude;
            }
            if (control is Vector2Control vector)
            {
                Vector2 v = vector.ReadValue();
                magnitude = v.magnitude;
                return v;
            }
            magnitude = 0f;
            return null;
        }

        private static float Part(Binding binding, string part) =>
            binding.parts.TryGetValue(part, out string path) && Resolve(path) is ButtonControl button ? button.ReadValue() : 0f;

        private IEnumerable<InputControl> BoundControls()
        {
            foreach (Binding binding in bindings)
            {
                if (binding.composite != null)
                {
                    foreach (string path in binding.parts.Values)
                        if (Resolve(path) is InputControl part) yield return part;
                }
                else if (IsAnyKey(binding.path))
                {
                    foreach (KeyControl key in Keyboard.current.allKeys) yield return key;
                }
                else if (Resolve(binding.path) is InputControl control)
                {
                    yield return control;
                }
            }
        }

        private static bool IsAnyKey(string path) => string.Equals(path, "<Keyboard>/anyKey", StringComparison.OrdinalIgnoreCase);

        // "<Keyboard>/w", "<Keyboard>/space", "<Keyboard>/leftShift", "<Mouse>/leftButton", "<Mouse>/rightButton", "<Mouse>/delta".
        internal static InputControl Resolve(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            int slash = path.IndexOf('/');
            if (slash < 0) return null;
            string device = path.Substring(0, slash).Trim('<', '>');
            string control = path.Substring(slash + 1);
            if (device.Equals("Keyboard", StringComparison.OrdinalIgnoreCase))
                return Keyboard.current.FindKey(control);
            if (device.Equals("Mouse", StringComparison.OrdinalIgnoreCase))
            {
                Mouse mouse = Mouse.current;
                if (control.Equals("leftButton", StringComparison.OrdinalIgnoreCase)) return mouse.leftButton;
                if (control.Equals("rightButton", StringComparison.OrdinalIgnoreCase)) return mouse.rightButton;
                if (control.Equals("delta", StringComparison.OrdinalIgnoreCase)) return mouse.delta;
            }
            return null;
        }
    }

    public static class InputActionSetupExtensions
    {
        public static InputAction AddAction(this InputActionMap map, string name,
            InputActionType type = InputActionType.Value, string binding = null)
        {
            var action = new InputAction(map, name, type);
            // The map keeps no list of its actions here, whereas the Input System's AddAction adds
            // the new action to the map's actions.
            if (binding != null) action.bindings.Add(new InputAction.Binding { path = binding });
            return action;
        }

        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite)
        {
            // Any other composite throws here, whereas the Input System also accepts others such
            // as 1DAxis.
            if (!string.Equals(composite, "2DVector", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException($"Composite '{composite}' (only 2DVector stands in here)");
            var binding = new InputAction.Binding { composite = composite };
            action.bindings.Add(binding);
            return new CompositeSyntax(binding);
        }

        public struct CompositeSyntax
        {
            private readonly InputAction.Binding _binding;

            internal CompositeSyntax(InputAction.Binding binding) { _binding = binding; }

            public CompositeSyntax With(string name, string binding)
            {
                _binding.parts[name] = binding;
                return this;
            }
        }
    }
}
