// Stand-in for the Unity engine, not the real one: time, application settings and input, with
// the host members that let a program or test play the device's part.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Set by PlayerLoop.Frame.
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Application
    {
        private static string dataPath;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// A folder that exists; `persistent` under the current directory unless the host sets
        /// another.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = dataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
            set { dataPath = value; }
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static Touch[] touches = new Touch[0];
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        /// <summary>
        /// Host member: the touches on the screen from now on.
        /// </summary>
        public static void SetTouches(params Touch[] current)
        {
            touches = current;
        }

        /// <summary>
        /// Host member: an axis' value from now on.
        /// </summary>
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }
    }
}
