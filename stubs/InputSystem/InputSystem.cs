// Stand-in for the Input System's InputSystem class: latches the devices' state at the start of each frame.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        // Called by the engine loop at the start of each frame.
        public static void Update()
        {
            foreach (KeyControl key in Keyboard.current.allKeys) key.Latch();
            Mouse.current.Latch();
        }

        // Host-facing: releases every key and button and clears the mouse delta (a fresh start, e.g. between tests).
        public static void ResetDevices()
        {
            foreach (KeyControl key in Keyboard.current.allKeys) key.Reset();
            Mouse.current.Reset();
        }
    }
}
