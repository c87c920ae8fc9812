/*
 * Stand-in for Unity's immediate-mode GUI: Event, GUI and GUILayout. Controls are not laid out or
 * rendered. In the pass that carries the frame's input, a button or toggle reports a click that
 * PlayerLoop.Click aimed at its text, and a text field takes focus, typed text and Backspace. In
 * the Repaint pass every control writes one line to the frame's record. Mouse positions in events
 * are relative to the window, group or area being drawn, and GUI.DragWindow moves the window while
 * a drag that began inside the given rect goes on.
 */
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Kinds of GUI event.
    /// </summary>
    public enum EventType
    {
        /// <summary>Mouse and keyboard events.</summary>
        MouseDown = 0,
        /// <summary>Mouse and keyboard events.</summary>
        MouseUp = 1,
        /// <summary>Mouse and keyboard events.</summary>
        MouseMove = 2,
        /// <summary>Mouse and keyboard events.</summary>
        MouseDrag = 3,
        /// <summary>Mouse and keyboard events.</summary>
        KeyDown = 4,
        /// <summary>The drawing pass.</summary>
        Repaint = 7,
        /// <summary>An event a control has consumed.</summary>
        Used = 12
    }

    /// <summary>
    /// One GUI event.
    /// </summary>
    public class Event
    {
        internal Vector2 ScreenPosition;
        internal string Typed;

        /// <summary>The event being handled by OnGUI, null outside it.</summary>
        public static Event current { get; internal set; }

        /// <summary>What happened.</summary>
        public EventType type { get; internal set; }

        /// <summary>The key of a KeyDown event.</summary>
        public KeyCode keyCode { get; internal set; }

        /// <summary>The mouse button, 0 for the left one.</summary>
        public int button { get; internal set; }

        /// <summary>The mouse position relative to the window, group or area being drawn.</summary>
        public Vector2 mousePosition => ScreenPosition - GUI.Origin;

        /// <summary>Marks the event as consumed.</summary>
        public void Use()
        {
            type = EventType.Used;
        }
    }

    /// <summary>
    /// A layout option; sizes are not laid out here.
    /// </summary>
    public class GUILayoutOption
    {
    }

    /// <summary>
    /// Fixed-position GUI calls and the state shared by all controls.
    /// </summary>
    public static class GUI
    {
        /// <summary>The function that draws a window's contents.</summary>
        public delegate void WindowFunction(int id);

        internal static Vector2 Origin;
        internal static readonly Stack<Vector2> Origins = new Stack<Vector2>();
        internal static StringBuilder Record;
        internal static string Indent = "";
        internal static string NextControlName;
        internal static string FocusedControl;
        internal static string ClickTarget;
        internal static int ClickIndex;
        internal static readonly Dictionary<string, int> Seen = new Dictionary<string, int>();
        internal static int WindowId;
        internal static Rect WindowRect;
        private static int? _draggedWindow;
        private static Vector2 _dragFrom;

        /// <summary>The styles controls use when none is given.</summary>
        public static GUISkin skin { get; set; } = new GUISkin();

        /// <summary>Tint for what is drawn next.</summary>
        public static Color color { get; set; } = Color.white;

        /// <summary>Starts a group: positions inside are relative to its corner.</summary>
        public static void BeginGroup(Rect position)
        {
            PushOrigin(Origin + new Vector2(position.x, position.y));
        }

        /// <summary>Ends a group.</summary>
        public static void EndGroup()
        {
            Origin = Origins.Pop();
        }

        /// <summary>Draws an image; nothing is rendered here.</summary>
        public static void DrawTexture(Rect position, Texture2D image)
        {
        }

        /// <summary>Names the next control, so that it can be focused and clicked.</summary>
        public static void SetNextControlName(string name)
        {
            NextControlName = name;
        }

        /// <summary>Gives keyboard focus to the named control.</summary>
        public static void FocusControl(string name)
        {
            FocusedControl = name;
        }

        /// <summary>Makes the window being drawn draggable by the given part of it.</summary>
        public static void DragWindow(Rect position)
        {
            Event e = Event.current;
            if (e == null)
                return;

            if (e.type == EventType.MouseDown && e.button == 0 && position.Contains(e.mousePosition))
            {
                _draggedWindow = WindowId;
                _dragFrom = e.ScreenPosition;
                e.Use();
            }
            else if (e.type == EventType.MouseDrag && _draggedWindow == WindowId)
            {
                WindowRect.x += e.ScreenPosition.x - _dragFrom.x;
                WindowRect.y += e.ScreenPosition.y - _dragFrom.y;
                _dragFrom = e.ScreenPosition;
                e.Use();
            }
            else if (e.type == EventType.MouseUp && _draggedWindow == WindowId)
            {
                _draggedWindow = null;
            }
        }

        internal static void PushOrigin(Vector2 origin)
        {
            Origins.Push(Origin);
            Origin = origin;
        }

        /// <summary>
        /// Counts a clickable control under its text or name, and tells whether the frame's click
        /// is aimed at it: the same occurrence that was drawn last in the previous Repaint pass.
        /// </summary>
        internal static bool Clicked(string key)
        {
            Seen.TryGetValue(key, out int index);
            Seen[key] = index + 1;
            Event e = Event.current;
            if (e == null || e.type != EventType.MouseUp || key != ClickTarget || index != ClickIndex)
                return false;

            e.Use();
            return true;
        }

        /// <summary>Writes a line to the frame's record during the Repaint pass.</summary>
        internal static void Draw(string line, GUIStyle style = null)
        {
            if (Record == null)
                return;

            Color tint = style?.normal.textColor ?? Color.white;
            string colorName = tint.Equals(Color.red) ? " [red]" : tint.Equals(Color.green) ? " [green]"
                : tint.Equals(Color.yellow) ? " [yellow]" : "";
            Record.Append(Indent).Append(line.Replace("\n", "\n" + Indent + "  ")).AppendLine(colorName);
        }
    }

    /// <summary>
    /// Automatically laid out GUI controls.
    /// </summary>
    public static class GUILayout
    {
        /// <summary>
        /// Draws a window: calls its function with positions relative to the window and returns
        /// its rect, moved if it is being dragged.
        /// </summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Draw($"window \"{text}\" {screenRect}");
            int outerId = GUI.WindowId;
            Rect outerRect = GUI.WindowRect;
            string outerIndent = GUI.Indent;
            GUI.WindowId = id;
            GUI.WindowRect = screenRect;
            GUI.Indent += "  ";
            GUI.PushOrigin(new Vector2(screenRect.x, screenRect.y));
            try
            {
                func(id);
            }
            finally
            {
                GUI.EndGroup();
                GUI.Indent = outerIndent;
            }
            Rect result = GUI.WindowRect;
            GUI.WindowId = outerId;
            GUI.WindowRect = outerRect;
            return result;
        }

        /// <summary>Starts an area: positions inside are relative to its corner.</summary>
        public static void BeginArea(Rect screenRect)
        {
            GUI.BeginGroup(screenRect);
        }

        /// <summary>Ends an area.</summary>
        public static void EndArea()
        {
            GUI.EndGroup();
        }

        /// <summary>Layout groups; nothing is laid out here.</summary>
        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        /// <summary>Layout groups; nothing is laid out here.</summary>
        public static void EndVertical()
        {
        }

        /// <summary>Layout groups; nothing is laid out here.</summary>
        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        /// <summary>Layout groups; nothing is laid out here.</summary>
        public static void EndHorizontal()
        {
        }

        /// <summary>Starts a scroll view and returns its scroll position, which stays as given.</summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        /// <summary>Ends a scroll view.</summary>
        public static void EndScrollView()
        {
        }

        /// <summary>Empty space in the layout.</summary>
        public static void Space(float pixels)
        {
        }

        /// <summary>Stretching space in the layout.</summary>
        public static void FlexibleSpace()
        {
        }

        /// <summary>Fixed size options.</summary>
        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        /// <summary>Fixed size options.</summary>
        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption();
        }

        /// <summary>Shows text.</summary>
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Draw($"label \"{text}\"", style);
        }

        /// <summary>A button with the skin's style; true when clicked.</summary>
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return Button(text, GUI.skin.button, options);
        }

        /// <summary>A button; true when clicked.</summary>
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            bool clicked = GUI.Clicked(text);
            GUI.Draw($"button \"{text}\"", style);
            return clicked;
        }

        /// <summary>A check box with a label; returns the value, flipped when clicked.</summary>
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            if (GUI.Clicked(text))
                value = !value;
            GUI.Draw($"toggle \"{text}\" {(value ? "on" : "off")}");
            return value;
        }

        /// <summary>
        /// A single-line text field; a click on its name focuses it, and while focused it takes
        /// typed text and Backspace.
        /// </summary>
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            string name = GUI.NextControlName ?? "";
            GUI.NextControlName = null;
            text = text ?? "";
            if (name.Length > 0 && GUI.Clicked(name))
                GUI.FocusedControl = name;

            bool focused = name.Length > 0 && name == GUI.FocusedControl;
            Event e = Event.current;
            if (focused && e != null && e.type == EventType.KeyDown)
            {
                if (e.Typed != null)
                {
                    text += e.Typed;
                    e.Use();
                }
                else if (e.keyCode == KeyCode.Backspace && text.Length > 0)
                {
                    text = text.Substring(0, text.Length - 1);
                    e.Use();
                }
            }
            GUI.Draw($"field {name} \"{text}\"{(focused ? " focused" : "")}");
            return text;
        }
    }
}
