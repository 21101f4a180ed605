// Stand-in for UnityEngine.Input: mouse and key state that the host part sets (EngineHost.SetMouse*/SetKey).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static readonly bool[] mouseHeld = new bool[3];
        private static readonly bool[] mouseWasHeld = new bool[3];
        private static readonly bool[] mouseDown = new bool[3];
        private static readonly bool[] mouseUp = new bool[3];

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static bool GetMouseButtonUp(int button)
        {
            // Only buttons 0 to 2 exist here, so a higher index throws; Unity also reads buttons
            // up to 6.
            return mouseUp[button];
        }

        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                mouseDown[i] = mouseHeld[i] && !mouseWasHeld[i];
                mouseUp[i] = !mouseHeld[i] && mouseWasHeld[i];
                mouseWasHeld[i] = mouseHeld[i];
            }
        }

        internal static void Reset()
        {
            keys.Clear();
            for (int i = 0; i < 3; i++)
            {
                mouseHeld[i] = mouseWasHeld[i] = mouseDown[i] = mouseUp[i] = false;
            }
            mousePosition = Vector3.zero;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Space = 32,
        A = 97,
        D = 100,
        S = 115,
        V = 118,
        W = 119,
        Z = 122,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }
}
