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
        public KeyControl aKey => _byName["a"];
        public KeyControl bKey => _byName["b"];
        public KeyControl cKey => _byName["c"];
        public KeyControl dKey => _byName["d"];
        public KeyControl eKey => _byName["e"];
        public KeyControl fKey => _byName["f"];
        public KeyControl gKey => _byName["g"];
        public KeyControl hKey => _byName["h"];
        public KeyControl iKey => _byName["i"];
        public KeyControl jKey => _byName["j"];
        public KeyControl kKey => _byName["k"];
        public KeyControl lKey => _byName["l"];
        public KeyControl mKey => _byName["m"];
        public KeyControl nKey => _byName["n"];
        public KeyControl oKey => _byName["o"];
        public KeyControl pKey => _byName["p"];
        public KeyControl qKey => _byName["q"];
        public KeyControl rKey => _byName["r"];
        public KeyControl sKey => _byName["s"];
        public KeyControl tKey => _byName["t"];
        public KeyControl uKey => _byName["u"];
        public KeyControl vKey => _byName["v"];
        public KeyControl wKey => _byName["w"];
        public KeyControl xKey => _byName["x"];
        public KeyControl yKey => _byName["y"];
        public KeyControl zKey => _byName["z"];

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
