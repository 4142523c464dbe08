/*
 * What the start's input lines do: each stands in for the keyboard, the mouse or a look at the
 * screen. Wait runs frames, Press and Hold work a key or the left mouse button, Mouse moves the
 * pointer (and turns the wheel) for one frame, Click presses an on-screen button by its caption,
 * and Screen lists the texts shown. The tests drive the game through the same calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.UI;

namespace VideUnDesert.Host
{
    public static class Commands
    {
        public static void Wait(float seconds)
        {
            Engine.Run(seconds);
        }

        /// <summary>A key name as the Input System spells it, or "Clic" for the left mouse button.</summary>
        public static ButtonControl Button(string name)
        {
            string lower = name.ToLowerInvariant();
            if (lower == "clic" || lower == "mouse" || lower == "souris") return UnityEngine.InputSystem.Mouse.current.leftButton;
            return Keyboard.current.FindKey(name);
        }

        public static bool Press(string name)
        {
            return Hold(name, 0f);
        }

        /// <summary>
        /// Down for the given seconds (one frame at least), then up for one frame; "Shift+W" holds
        /// both keys.
        /// </summary>
        public static bool Hold(string name, float seconds)
        {
            var buttons = new List<ButtonControl>();
            foreach (string part in name.Split('+'))
            {
                ButtonControl button = Button(part);
                if (button == null) return false;
                buttons.Add(button);
            }
            foreach (ButtonControl button in buttons) button.Press();
            Engine.Run(seconds);
            foreach (ButtonControl button in buttons) button.Release();
            Engine.Step();
            return true;
        }

        public static void Mouse(float x, float y, float wheel = 0f)
        {
            UnityEngine.InputSystem.Mouse.current.delta.Set(new Vector2(x, y));
            UnityEngine.InputSystem.Mouse.current.scroll.Set(new Vector2(0f, wheel));
            Engine.Step();
        }

        /// <summary>Clicks the first shown button whose caption (or row name) is the text.</summary>
        public static bool Click(string caption)
        {
            foreach (Button button in UnityEngine.Object.FindObjectsByType<Button>())
            {
                if (!Shown(button) || !button.interactable) continue;
                TextMeshProUGUI label = button.GetComponentInChildren<TextMeshProUGUI>();
                if (button.name == caption || (label != null && label.text == caption))
                {
                    button.onClick.Invoke();
                    Engine.Step();
                    return true;
                }
            }
            return false;
        }

        /// <summary>The texts on screen, in the order they were built; buttons in brackets.</summary>
        public static List<string> Screen()
        {
            var lines = new List<string>();
            foreach (TextMeshProUGUI text in UnityEngine.Object.FindObjectsByType<TextMeshProUGUI>())
            {
                if (!text.enabled || string.IsNullOrEmpty(text.text) || !Shown(text)) continue;
                bool button = text.GetComponentInParent<Button>() != null;
                lines.Add(button ? "[" + text.text + "]" : text.text);
            }
            return lines;
        }

        /// <summary>Not hidden by a switched-off canvas above it.</summary>
        private static bool Shown(Component component)
        {
            for (Transform t = component.transform; t != null; t = t.parent)
            {
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled) return false;
            }
            return true;
        }

        /// <summary>Runs one input line; false when it asks to quit.</summary>
        public static bool Run(string line, Action<string> print)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            string[] parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words[0].ToLowerInvariant())
            {
                case "wait":
                    Wait(Number(parts, 0, 1f));
                    break;
                case "press":
                    if (!Press(rest)) print("Touche inconnue : " + rest);
                    break;
                case "hold":
                    if (parts.Length == 0 || !Hold(parts[0], Number(parts, 1, 1f))) print("Touche inconnue : " + rest);
                    break;
                case "mouse":
                    Mouse(Number(parts, 0, 0f), Number(parts, 1, 0f), Number(parts, 2, 0f));
                    break;
                case "click":
                    if (!Click(rest)) print("Pas de bouton « " + rest + " » à l'écran.");
                    break;
                case "screen":
                    print("--- écran ---");
                    foreach (string text in Screen()) print(text);
                    print("-------------");
                    break;
                case "quit":
                    Application.Quit();
                    return false;
                default:
                    print("Commandes : wait <s>, press <touche>, hold <touche>[+<touche>] <s>, mouse <dx> <dy> [molette], click <bouton>, screen, quit");
                    break;
            }
            return !Engine.QuitRequested;
        }

        private static float Number(string[] parts, int index, float fallback)
        {
            return parts.Length > index && float.TryParse(parts[index], NumberStyles.Float, CultureInfo.InvariantCulture, out float value)
                ? value : fallback;
        }
    }
}
