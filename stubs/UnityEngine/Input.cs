// Stands in for the Unity engine's Input. There is no device: the host or a test sets every
// value through the setters below. A key's or mouse button's down and up last one frame; a touch
// that began or moved is stationary in the next frame, and one that ended is gone. Touches drive the
// mouse, as on a device.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        static readonly HashSet<int> buttons = new HashSet<int>(), buttonsUp = new HashSet<int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly List<Touch> touches = new List<Touch>();
        static string[] joystickNames = new string[0];

        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }
        public static DeviceOrientation deviceOrientation { get; set; }
        public static Gyroscope gyro { get; private set; } = new Gyroscope();

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down ? keys.Add(key) : keys.Remove(key)) (down ? keysDown : keysUp).Add(key);
        }

        public static bool GetMouseButton(int button) { return buttons.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return buttonsUp.Contains(button); }

        public static void SetMouseButton(int button, bool down)
        {
            if (down) buttons.Add(button);
            else if (buttons.Remove(button)) buttonsUp.Add(button);
        }

        public static float GetAxisRaw(string axisName)
        {
            float value;
            axes.TryGetValue(axisName, out value);
            return value;
        }

        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        public static void SetTouches(params Touch[] current)
        {
            touches.Clear();
            touches.AddRange(current);
            // As on a device, where mouse simulation is on: mouse button 0 and the mouse position
            // follow the first touch, down while it lasts and up on the frame it ends.
            if (touches.Count == 0) return;
            mousePosition = touches[0].position;
            SetMouseButton(0, touches[0].phase != TouchPhase.Ended && touches[0].phase != TouchPhase.Canceled);
        }

        public static string[] GetJoystickNames() { return (string[])joystickNames.Clone(); }
        public static void SetJoystickNames(params string[] names) { joystickNames = names; }

        internal static void EndFrame()
        {
            keysDown.Clear();
            keysUp.Clear();
            buttonsUp.Clear();
            touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touches.Count; i++)
            {
                Touch t = touches[i];
                t.phase = TouchPhase.Stationary;
                touches[i] = t;
            }
        }

        internal static void Reset()
        {
            EndFrame();
            keys.Clear();
            buttons.Clear();
            axes.Clear();
            touches.Clear();
            joystickNames = new string[0];
            mousePosition = acceleration = Vector3.zero;
            deviceOrientation = DeviceOrientation.Portrait;
            gyro = new Gyroscope();
        }
    }
}
