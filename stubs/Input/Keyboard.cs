/*
 * Stand-in for the engine's Input System package, keyboard: one always-present device with a
 * KeyControl per key.
 */
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Digit0,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Space, Enter,
        Escape, Tab, Backspace, LeftShift, RightShift, LeftCtrl, LeftAlt, UpArrow, DownArrow,
        LeftArrow, RightArrow, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public sealed class Keyboard
    {
        private readonly Dictionary<Key, KeyControl> keys = new Dictionary<Key, KeyControl>();

        private Keyboard()
        {
            foreach (Key key in Enum.GetValues<Key>())
            {
                keys[key] = new KeyControl(key);
            }
        }

        public static Keyboard current { get; } = new Keyboard();

        public KeyControl this[Key key] => keys[key];

        public KeyControl aKey => keys[Key.A];
        public KeyControl bKey => keys[Key.B];
        public KeyControl cKey => keys[Key.C];
        public KeyControl dKey => keys[Key.D];
        public KeyControl eKey => keys[Key.E];
        public KeyControl fKey => keys[Key.F];
        public KeyControl gKey => keys[Key.G];
        public KeyControl hKey => keys[Key.H];
        public KeyControl iKey => keys[Key.I];
        public KeyControl jKey => keys[Key.J];
        public KeyControl kKey => keys[Key.K];
        public KeyControl lKey => keys[Key.L];
        public KeyControl mKey => keys[Key.M];
        public KeyControl nKey => keys[Key.N];
        public KeyControl oKey => keys[Key.O];
        public KeyControl pKey => keys[Key.P];
        public KeyControl qKey => keys[Key.Q];
        public KeyControl rKey => keys[Key.R];
        public KeyControl sKey => keys[Key.S];
        public KeyControl tKey => keys[Key.T];
        public KeyControl uKey => keys[Key.U];
        public KeyControl vKey => keys[Key.V];
        public KeyControl wKey => keys[Key.W];
        public KeyControl xKey => keys[Key.X];
        public KeyControl yKey => keys[Key.Y];
        public KeyControl zKey => keys[Key.Z];
        public KeyControl digit0Key => keys[Key.Digit0];
        public KeyControl digit1Key => keys[Key.Digit1];
        public KeyControl digit2Key => keys[Key.Digit2];
        public KeyControl digit3Key => keys[Key.Digit3];
        public KeyControl digit4Key => keys[Key.Digit4];
        public KeyControl digit5Key => keys[Key.Digit5];
        public KeyControl digit6Key => keys[Key.Digit6];
        public KeyControl digit7Key => keys[Key.Digit7];
        public KeyControl digit8Key => keys[Key.Digit8];
        public KeyControl digit9Key => keys[Key.Digit9];
        public KeyControl spaceKey => keys[Key.Space];
        public KeyControl enterKey => keys[Key.Enter];
        public KeyControl escapeKey => keys[Key.Escape];
        public KeyControl tabKey => keys[Key.Tab];
        public KeyControl backspaceKey => keys[Key.Backspace];
        public KeyControl leftShiftKey => keys[Key.LeftShift];
        public KeyControl rightShiftKey => keys[Key.RightShift];
        public KeyControl leftCtrlKey => keys[Key.LeftCtrl];
        public KeyControl leftAltKey => keys[Key.LeftAlt];
        public KeyControl upArrowKey => keys[Key.UpArrow];
        public KeyControl downArrowKey => keys[Key.DownArrow];
        public KeyControl leftArrowKey => keys[Key.LeftArrow];
        public KeyControl rightArrowKey => keys[Key.RightArrow];
        public KeyControl f1Key => keys[Key.F1];
        public KeyControl f2Key => keys[Key.F2];
        public KeyControl f3Key => keys[Key.F3];
        public KeyControl f4Key => keys[Key.F4];
        public KeyControl f5Key => keys[Key.F5];
        public KeyControl f6Key => keys[Key.F6];
        public KeyControl f7Key => keys[Key.F7];
        public KeyControl f8Key => keys[Key.F8];
        public KeyControl f9Key => keys[Key.F9];
        public KeyControl f10Key => keys[Key.F10];
        public KeyControl f11Key => keys[Key.F11];
        public KeyControl f12Key => keys[Key.F12];

        // Stand-in only: a key by its Key name in any case, a single letter or digit, or Shift,
        // Ctrl or Esc; null when unknown.
        public KeyControl FindKey(string name)
        {
            name = name?.Trim() ?? "";
            switch (name.ToLowerInvariant())
            {
                case "shift": return keys[Key.LeftShift];
                case "ctrl": return keys[Key.LeftCtrl];
                case "esc": return keys[Key.Escape];
            }
            if (name.Length == 1 && name[0] >= '0' && name[0] <= '9') return keys[Key.Digit0 + (name[0] - '0')];
            foreach (KeyValuePair<Key, KeyControl> pair in keys)
            {
                if (string.Equals(pair.Key.ToString(), name, StringComparison.OrdinalIgnoreCase)) return pair.Value;
            }
            return null;
        }

        internal void Clear()
        {
            foreach (KeyControl key in keys.Values)
            {
                key.Clear();
            }
        }
    }
}
