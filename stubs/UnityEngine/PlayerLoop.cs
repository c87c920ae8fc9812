/*
 * Stand-in for Unity's player loop, driven by its caller (the example program or a test). Before
 * a frame the caller sets its input: a key press with held modifiers, a mouse press, move or
 * release, a click on a control by its text or name, or typed text. RunFrame then advances
 * Time.time, runs Update on every live component, runs OnGUI once with the input event, if there
 * is one, and once more for Repaint, and returns what the Repaint pass drew, one line a control,
 * with the custom cursor last while one is set. Quit destroys every GameObject, as closing the
 * game does.
 */
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Runs frames and feeds them input.
    /// </summary>
    public static class PlayerLoop
    {
        private static Event _input;
        private static Vector2 _mouse;
        private static bool _mouseHeld;
        private static Dictionary<string, int> _lastSeen = new Dictionary<string, int>();

        /// <summary>Changes the screen size.</summary>
        public static void SetScreenSize(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>Presses a key in the next frame, with modifier keys held.</summary>
        public static void PressKey(KeyCode key, params KeyCode[] modifiers)
        {
            Input.Pressed = key;
            Input.Held.UnionWith(modifiers);
            _input = new Event { type = EventType.KeyDown, keyCode = key, ScreenPosition = _mouse };
        }

        /// <summary>Presses the left mouse button at a screen point (y down) in the next frame.</summary>
        public static void MouseDown(float x, float y)
        {
            _mouseHeld = true;
            MouseEvent(EventType.MouseDown, x, y);
        }

        /// <summary>Moves the mouse in the next frame: a drag while the button is held.</summary>
        public static void MoveMouse(float x, float y)
        {
            MouseEvent(_mouseHeld ? EventType.MouseDrag : EventType.MouseMove, x, y);
        }

        /// <summary>Releases the left mouse button at a screen point in the next frame.</summary>
        public static void MouseUp(float x, float y)
        {
            _mouseHeld = false;
            Input.MouseReleased = true;
            MouseEvent(EventType.MouseUp, x, y);
        }

        /// <summary>
        /// Clicks, in the next frame, the button or toggle with this text or the text field with
        /// this name that the last frame drew last (on top); false when it drew none.
        /// </summary>
        public static bool Click(string target)
        {
            if (target == null || !_lastSeen.TryGetValue(target, out int count))
                return false;

            GUI.ClickTarget = target;
            GUI.ClickIndex = count - 1;
            _input = new Event { type = EventType.MouseUp, ScreenPosition = _mouse };
            return true;
        }

        /// <summary>Types text into the focused text field in the next frame.</summary>
        public static void Type(string text)
        {
            _input = new Event { type = EventType.KeyDown, Typed = text, ScreenPosition = _mouse };
        }

        /// <summary>Runs one frame and returns what it drew.</summary>
        public static string RunFrame(float seconds)
        {
            Time.time += seconds;
            Input.mousePosition = new Vector3(_mouse.x, Screen.height - _mouse.y, 0);
            foreach (var component in LiveComponents())
            {
                if (!component.destroyed)
                    component.SendMessage("Update");
            }

            if (_input != null)
                RunOnGUI(_input, null);
            var record = new StringBuilder();
            RunOnGUI(new Event { type = EventType.Repaint, ScreenPosition = _mouse }, record);
            _lastSeen = new Dictionary<string, int>(GUI.Seen);
            if (Cursor.Texture != null)
                record.AppendLine($"cursor: custom {Cursor.Texture.width}x{Cursor.Texture.height}");

            _input = null;
            Input.Pressed = KeyCode.None;
            Input.Held.Clear();
            Input.MouseReleased = false;
            GUI.ClickTarget = null;
            return record.ToString();
        }

        /// <summary>
        /// Destroys every GameObject, so that each component's OnDestroy runs, and lets go of the
        /// keyboard focus and the mouse button.
        /// </summary>
        public static void Quit()
        {
            foreach (var gameObject in GameObject.All.ToArray())
                Object.Destroy(gameObject);
            GUI.FocusedControl = null;
            _mouseHeld = false;
        }

        private static void MouseEvent(EventType type, float x, float y)
        {
            _mouse = new Vector2(x, y);
            _input = new Event { type = type, button = 0, ScreenPosition = _mouse };
        }

        private static void RunOnGUI(Event e, StringBuilder record)
        {
            Event.current = e;
            GUI.Record = record;
            GUI.Seen.Clear();
            foreach (var component in LiveComponents())
            {
                GUI.Origin = Vector2.zero;
                GUI.Origins.Clear();
                GUI.Indent = "";
                if (!component.destroyed)
                    component.SendMessage("OnGUI");
            }
            Event.current = null;
            GUI.Record = null;
        }

        private static List<Component> LiveComponents()
        {
            var components = new List<Component>();
            foreach (var gameObject in GameObject.All)
                components.AddRange(gameObject.Components);
            return components;
        }
    }
}
