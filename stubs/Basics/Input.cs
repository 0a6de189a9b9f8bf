// Stand-in for the engine's input (UnityEngine): KeyCode and Input, fed by the host through the Set* members.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        F = 102,
        I = 105,
        U = 117,
    }

    public static class Input
    {
        struct State { public bool held; public int changeFrame; }

        static readonly Dictionary<string, State> buttons = new Dictionary<string, State>();
        static readonly Dictionary<KeyCode, State> keys = new Dictionary<KeyCode, State>();
        static readonly Dictionary<int, State> mouse = new Dictionary<int, State>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static string[] joystickNames = new string[0];

        // Host-side: a change of held state takes effect as an edge in the frame about to run.
        public static void SetButton(string name, bool held) => Set(buttons, name, held);
        public static void SetKey(KeyCode key, bool held) => Set(keys, key, held);
        public static void SetMouseButton(int i, bool held) => Set(mouse, i, held);
        public static void SetAxis(string name, float value) => axes[name] = value;
        public static void SetJoystickNames(params string[] names) => joystickNames = names ?? new string[0];

        internal static void Reset()
        {
            buttons.Clear(); keys.Clear(); mouse.Clear(); axes.Clear();
            joystickNames = new string[0];
        }

        static void Set<K>(Dictionary<K, State> d, K k, bool held)
        {
            d.TryGetValue(k, out State s);
            if (s.held != held) d[k] = new State { held = held, changeFrame = Time.frameCount + 1 };
        }

        static State Get<K>(Dictionary<K, State> d, K k) => d.TryGetValue(k, out State s) ? s : new State { changeFrame = -1 };
        static bool Down(State s) => s.held && s.changeFrame == Time.frameCount;
        static bool Up(State s) => !s.held && s.changeFrame == Time.frameCount;

        /// <summary>
        /// An unknown button or axis name gives false or 0 here; Unity throws for a name not set up
        /// in its input manager.
        /// </summary>
        public static bool GetButton(string buttonName) => Get(buttons, buttonName).held;
        public static bool GetButtonDown(string buttonName) => Down(Get(buttons, buttonName));
        public static bool GetButtonUp(string buttonName) => Up(Get(buttons, buttonName));
        public static float GetAxis(string axisName) { axes.TryGetValue(axisName, out float v); return v; }
        /// <summary>
        /// Returns the same value as GetAxis here, while in Unity only GetAxis is smoothed.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static bool GetKey(KeyCode key) => Get(keys, key).held;
        public static bool GetKeyDown(KeyCode key) => Down(Get(keys, key));
        public static bool GetKeyUp(KeyCode key) => Up(Get(keys, key));
        public static bool GetMouseButtonDown(int button) => Down(Get(mouse, button));
        public static string[] GetJoystickNames() => (string[])joystickNames.Clone();

        public static bool anyKeyDown
        {
            get
            {
                foreach (State s in buttons.Values) if (Down(s)) return true;
                foreach (State s in keys.Values) if (Down(s)) return true;
                foreach (State s in mouse.Values) if (Down(s)) return true;
                return false;
            }
        }
    }
}
