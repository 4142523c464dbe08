/*
 * Stand-in for the engine's Input System package, keyboard: one always-present device with a
 * button per key the game reads or the start's input lines name.
 */
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        A, B, D, E, P, S, W, Space, Escape, LeftShift, F1
    }

    public sealed class Keyboard
    {
        private readonly Dictionary<Key, ButtonControl> keys = new Dictionary<Key, ButtonControl>();

        private Keyboard()
        {
            foreach (Key key in Enum.GetValues<Key>())
            {
                keys[key] = new ButtonControl();
            }
        }

        public static Keyboard current { get; } = new Keyboard();

        public ButtonControl aKey => keys[Key.A];
        public ButtonControl bKey => keys[Key.B];
        public ButtonControl dKey => keys[Key.D];
        public ButtonControl eKey => keys[Key.E];
        public ButtonControl pKey => keys[Key.P];
        public ButtonControl sKey => keys[Key.S];
        public ButtonControl wKey => keys[Key.W];
        public ButtonControl spaceKey => keys[Key.Space];
        public ButtonControl escapeKey => keys[Key.Escape];
        public ButtonControl leftShiftKey => keys[Key.LeftShift];
        public ButtonControl f1Key => keys[Key.F1];

        // Stand-in only: a key by its Key name in any case, or Shift; null when unknown.
        public ButtonControl FindKey(string name)
        {
            name = name?.Trim() ?? "";
            if (name.ToLowerInvariant() == "shift") return keys[Key.LeftShift];
            foreach (KeyValuePair<Key, ButtonControl> pair in keys)
            {
                if (string.Equals(pair.Key.ToString(), name, StringComparison.OrdinalIgnoreCase)) return pair.Value;
            }
            return null;
        }

        internal void Clear()
        {
            foreach (ButtonControl key in keys.Values)
            {
                key.Clear();
            }
        }
    }
}
