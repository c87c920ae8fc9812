/*
 * Stand-in for Unity's engine services that the plugin reads: Time, Screen, Input, Cursor,
 * Random and Debug. PlayerLoop sets the time, the screen size and the frame's input.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Game time.
    /// </summary>
    public static class Time
    {
        /// <summary>Seconds since the start, advanced by PlayerLoop at each frame.</summary>
        public static float time { get; internal set; }
    }

    /// <summary>
    /// The game window's size.
    /// </summary>
    public static class Screen
    {
        /// <summary>Width in pixels.</summary>
        public static int width { get; internal set; } = 1920;
        /// <summary>Height in pixels.</summary>
        public static int height { get; internal set; } = 1080;
    }

    /// <summary>
    /// Keyboard and mouse state of the current frame.
    /// </summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        internal static KeyCode Pressed;
        internal static bool MouseReleased;

        /// <summary>Mouse position in pixels, y counted from the bottom of the screen.</summary>
        public static Vector3 mousePosition { get; internal set; }

        /// <summary>True in the frame the key went down.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return key != KeyCode.None && key == Pressed;
        }

        /// <summary>True while the key is held.</summary>
        public static bool GetKey(KeyCode key)
        {
            return Held.Contains(key) || GetKeyDown(key);
        }

        /// <summary>True in the frame the mouse button was released.</summary>
        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && MouseReleased;
        }
    }

    /// <summary>
    /// How a custom cursor is drawn.
    /// </summary>
    public enum CursorMode
    {
        /// <summary>Hardware cursor where supported.</summary>
        Auto
    }

    /// <summary>
    /// The mouse cursor's look.
    /// </summary>
    public static class Cursor
    {
        internal static Texture2D Texture;

        /// <summary>Sets a custom cursor texture, or the default one for null.</summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Texture = texture;
        }
    }

    /// <summary>
    /// Random numbers.
    /// </summary>
    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        /// <summary>A number from 0 to 1.</summary>
        public static float value => (float)_random.NextDouble();
    }

    /// <summary>
    /// Unity's log, written to standard error.
    /// </summary>
    public static class Debug
    {
        /// <summary>Logs a warning.</summary>
        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("[Unity Warning] " + message);
        }

        /// <summary>Logs an error.</summary>
        public static void LogError(object message)
        {
            Console.Error.WriteLine("[Unity Error] " + message);
        }
    }
}
