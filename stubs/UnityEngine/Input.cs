// Stand-in for the Unity engine's keyboard input. A terminal has no key-up, so a key counts as held for a short
// time after it is pressed, until the key after the next one.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // The engine's numbers, which are the characters' own codes.
    public enum KeyCode
    {
        Space = 32,
        P = 112,
        Q = 113,
        S = 115,
        T = 116,
        U = 117,
        X = 120,
    }

    public static class Input
    {
        private const float HeldFor = 0.5f;
        private static readonly Dictionary<KeyCode, float> pressedAt = new Dictionary<KeyCode, float>();
        private static float lastPressedAt = float.MinValue;

        public static string inputString { get; private set; } = "";

        internal static void BeginFrame(string keys)
        {
            inputString = keys;
            if (keys == "") return;
            // Typing "equip" lets go of Q before P goes down.
            foreach (var key in pressedAt.Where(p => p.Value < lastPressedAt).Select(p => p.Key).ToList()) pressedAt.Remove(key);
            foreach (char c in keys) pressedAt[Code(c)] = Time.time;
            lastPressedAt = Time.time;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return inputString.Any(c => Code(c) == key);
        }

        public static bool GetKey(KeyCode key)
        {
            return pressedAt.TryGetValue(key, out float time) && Time.time - time <= HeldFor;
        }

        private static KeyCode Code(char c)
        {
            return (KeyCode)char.ToLowerInvariant(c);
        }
    }
}
