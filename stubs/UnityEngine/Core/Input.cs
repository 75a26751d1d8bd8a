// Stand-in for Unity's Input (engine code that cannot run here): touches, mouse, keys, named buttons and axes,
// all set by the player from typed commands through InputDriver; the mouse follows the first finger.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Escape = 27, Space = 32, A = 97, D = 100, E = 101, S = 115, W = 119 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        class Finger
        {
            public Vector2 Position, Previous;
            public bool Down, WasDown;
        }

        static readonly SortedDictionary<int, Finger> fingers = new SortedDictionary<int, Finger>();
        static readonly HashSet<string> held = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> heldNow = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> heldBefore = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> pressedSinceFrame = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> pressedThisFrame = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch[] current = new Touch[0];

        /// <summary>
        /// Both flags are only stored here: every finger stays in touches and the mouse calls keep
        /// following touches whatever their values, unlike Unity, where turning them off limits
        /// touches to one or stops touches driving the mouse.
        /// </summary>
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;

        public static Touch[] touches
        {
            get { return (Touch[])current.Clone(); }
        }

        public static int touchCount
        {
            get { return current.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return current[index];
        }

        /// <summary>
        /// This follows the lowest-numbered finger still tracked, including one lifted this frame,
        /// and gives zero when there is none, instead of reading a real pointer as Unity does.
        /// </summary>
        public static Vector3 mousePosition
        {
            get { return fingers.Count > 0 ? (Vector3)fingers.First().Value.Position : Vector3.zero; }
        }

        public static bool anyKeyDown
        {
            get { return pressedThisFrame.Count > 0 || current.Any(t => t.phase == TouchPhase.Began); }
        }

        static Touch? First
        {
            get { return current.Length > 0 ? current[0] : (Touch?)null; }
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && First.HasValue && First.Value.phase == TouchPhase.Began;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && First.HasValue;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && First.HasValue && First.Value.phase == TouchPhase.Ended;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return GetButtonDown(key.ToString());
        }

        public static bool GetKey(KeyCode key)
        {
            return GetButton(key.ToString());
        }

        public static bool GetKeyDown(string name)
        {
            return GetButtonDown(name);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return GetButtonUp(key.ToString());
        }

        /// <summary>
        /// Any button name is accepted here, while Unity throws for a button that is not set up in
        /// the Input Manager.
        /// </summary>
        public static bool GetButtonDown(string name)
        {
            return pressedThisFrame.Contains(name);
        }

        public static bool GetButton(string name)
        {
            return heldNow.Contains(name);
        }

        public static bool GetButtonUp(string name)
        {
            return heldBefore.Contains(name) && !heldNow.Contains(name);
        }

        /// <summary>
        /// This returns the last set value unchanged, with no smoothing or gravity, so GetAxisRaw
        /// is identical; Unity smooths GetAxis and throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string name)
        {
            return axes.TryGetValue(name, out float v) ? v : 0f;
        }

        public static float GetAxisRaw(string name)
        {
            return GetAxis(name);
        }

        // Builds this frame's touches and key states from what the driver set since the last frame.
        internal static void BeginFrame()
        {
            var list = new List<Touch>();
            foreach (var pair in fingers.ToArray())
            {
                Finger f = pair.Value;
                TouchPhase phase;
                if (f.Down && !f.WasDown)
                    phase = TouchPhase.Began;
                else if (f.Down)
                    phase = f.Position == f.Previous ? TouchPhase.Stationary : TouchPhase.Moved;
                else if (f.WasDown)
                    phase = TouchPhase.Ended;
                else
                {
                    fingers.Remove(pair.Key);
                    continue;
                }
                // tapCount is always 1 here, whereas Unity counts quick successive taps.
                list.Add(new Touch { fingerId = pair.Key, position = f.Position, deltaPosition = phase == TouchPhase.Began ? Vector2.zero : f.Position - f.Previous, deltaTime = Engine.FrameTime, tapCount = 1, phase = phase });
                f.Previous = f.Position;
                f.WasDown = f.Down;
            }
            current = list.ToArray();
            heldBefore.Clear();
            heldBefore.UnionWith(heldNow);
            pressedThisFrame.Clear();
            pressedThisFrame.UnionWith(pressedSinceFrame);
            pressedSinceFrame.Clear();
            heldNow.Clear();
            heldNow.UnionWith(held);
            heldNow.UnionWith(pressedThisFrame);
        }

        internal static void FingerDown(int id, Vector2 position)
        {
            fingers[id] = new Finger { Position = position, Previous = position, Down = true };
        }

        internal static void FingerMove(int id, Vector2 position)
        {
            if (fingers.TryGetValue(id, out Finger f))
                f.Position = position;
        }

        internal static void FingerUp(int id)
        {
            if (fingers.TryGetValue(id, out Finger f))
                f.Down = false;
        }

        internal static void ButtonDown(string name)
        {
            held.Add(name);
            pressedSinceFrame.Add(name);
        }

        internal static void ButtonUp(string name)
        {
            held.Remove(name);
        }

        internal static void SetAxis(string name, float value)
        {
            axes[name] = value;
        }

        internal static void Reset()
        {
            fingers.Clear();
            held.Clear();
            heldNow.Clear();
            heldBefore.Clear();
            pressedSinceFrame.Clear();
            pressedThisFrame.Clear();
            axes.Clear();
            current = new Touch[0];
        }
    }

    // What the player (and tests) use to touch the screen, press keys and hold buttons.
    public static class InputDriver
    {
        public static void FingerDown(int fingerId, Vector2 screenPosition)
        {
            Input.FingerDown(fingerId, screenPosition);
        }

        public static void FingerMove(int fingerId, Vector2 screenPosition)
        {
            Input.FingerMove(fingerId, screenPosition);
        }

        public static void FingerUp(int fingerId)
        {
            Input.FingerUp(fingerId);
        }

        public static void Press(string buttonOrKey)
        {
            Input.ButtonDown(buttonOrKey);
        }

        public static void Release(string buttonOrKey)
        {
            Input.ButtonUp(buttonOrKey);
        }

        public static void SetAxis(string name, float value)
        {
            Input.SetAxis(name, value);
        }
    }
}
