// Stand-in for Unity (Input, Touch), written for this project from the scripts' calls. The console feeds it:
// `touch X Y` is a tap at X,Y for one frame (touch and mouse button 0); `key left|right|up|down` tilts the
// phone that way (Input.acceleration) until `key center` holds it level again.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly List<Touch> sTouches = new List<Touch>();
        static Vector3 sAcceleration;

        public static int touchCount { get { return sTouches.Count; } }

        public static Touch GetTouch(int index) { return sTouches[index]; }

        public static Vector3 mousePosition { get; private set; }

        public static Vector3 acceleration { get { return sAcceleration; } }

        public static bool GetMouseButton(int button) { return button == 0 && sTouches.Count > 0; }

        public static bool GetMouseButtonDown(int button) { return GetMouseButton(button); }

        public static float GetAxis(string axis) { return 0f; }

        internal static void Tap(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0);
            sTouches.Add(new Touch { position = new Vector2(x, y), phase = TouchPhase.Began });
        }

        internal static bool Key(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "left": sAcceleration = new Vector3(-1, 0, 0); return true;
                case "right": sAcceleration = new Vector3(1, 0, 0); return true;
                case "up": sAcceleration = new Vector3(0, 1, 0); return true;
                case "down": sAcceleration = new Vector3(0, -1, 0); return true;
                case "center": sAcceleration = Vector3.zero; return true;
            }
            return false;
        }

        internal static void EndFrame()
        {
            sTouches.Clear();
        }
    }
}
