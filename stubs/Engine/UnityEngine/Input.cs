// Stands in for UnityEngine.Input: no pointer or touches; the host can press a key for one frame with SimulateKeyDown.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27, A = 97, N = 110, R = 114 }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyDown(string name) { return name == "escape" ? down.Contains(KeyCode.Escape) : name.Length == 1 && down.Contains((KeyCode)char.ToLowerInvariant(name[0])); }

        public static void SimulateKeyDown(KeyCode key) { down.Add(key); }

        internal static void EndFrame() { down.Clear(); }
    }
}
