// Stand-in for the Input System's Keyboard and Mouse devices, written from their callers.
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();

        private readonly List<KeyControl> _keys = new List<KeyControl>();
        private readonly Dictionary<string, KeyControl> _byName = new Dictionary<string, KeyControl>(System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Only the 26 letters, Space and Left Shift exist here, so allKeys and FindKey know no
        /// other key; the Input System's Keyboard has a control for every key.
        /// </summary>
        private Keyboard()
        {
            for (char c = 'a'; c <= 'z'; c++)
                Add(new KeyControl(c.ToString(), char.ToUpperInvariant(c).ToString()));
            spaceKey = Add(new KeyControl("space", "Space"));
            leftShiftKey = Add(new KeyControl("leftShift", "Left Shift"));
            _byName["shift"] = leftShiftKey;
        }

        private KeyControl Add(KeyControl key)
        {
            _keys.Add(key);
            _byName[key.name] = key;
            return key;
        }

        public IReadOnlyList<KeyControl> allKeys => _keys;

        public KeyControl spaceKey { get; }
        public KeyControl leftShiftKey { get; }

        // Host-facing: "w", "space", "shift" (or "leftShift"), any letter; case-insensitive. Null if unknown.
        public KeyControl FindKey(string name) =>
            name != null && _byName.TryGetValue(name, out KeyControl key) ? key : null;
    }

    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();

        private Vector2 _pendingDelta;

        private Mouse() { }

        public ButtonControl leftButton { get; } = new ButtonControl("leftButton", "Left Button");
        public ButtonControl rightButton { get; } = new ButtonControl("rightButton", "Right Button");
        public Vector2Control delta { get; } = new Vector2Control("delta", "Delta");

        // Host-facing: moves the mouse; the sum becomes the delta of the next frame.
        public void MoveBy(Vector2 delta) { _pendingDelta += delta; }

        internal void Latch()
        {
            leftButton.Latch();
            rightButton.Latch();
            delta.Set(_pendingDelta);
            _pendingDelta = Vector2.zero;
        }

        internal void Reset()
        {
            leftButton.Reset();
            rightButton.Reset();
            delta.Set(Vector2.zero);
            _pendingDelta = Vector2.zero;
        }
    }
}
