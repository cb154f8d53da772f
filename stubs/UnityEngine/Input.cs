// Stand-in for the Unity engine's keyboard input. A terminal has no key-up, so a key counts as held for a short
// time after it is pressed.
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

        public static string inputString { get; private set; } = "";

        internal static void BeginFrame(string keys)
        {
            inputString = keys;
            foreach (char c in keys) pressedAt[Code(c)] = Time.time;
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
