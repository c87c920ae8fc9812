/*
 * Stand-in for Unity's IMGUI styling: GUIStyle, GUIStyleState, GUISkin, FontStyle and TextAnchor.
 * Styles only hold values here; the record of a frame shows a label's or button's text color when
 * it is red, green or yellow.
 */
namespace UnityEngine
{
    /// <summary>
    /// Font weight and slant.
    /// </summary>
    public enum FontStyle
    {
        /// <summary>Regular.</summary>
        Normal,
        /// <summary>Bold.</summary>
        Bold
    }

    /// <summary>
    /// Text alignment inside a control.
    /// </summary>
    public enum TextAnchor
    {
        /// <summary>Alignments.</summary>
        UpperLeft = 0,
        /// <summary>Alignments.</summary>
        UpperRight = 2,
        /// <summary>Alignments.</summary>
        MiddleLeft = 3,
        /// <summary>Alignments.</summary>
        MiddleRight = 5
    }

    /// <summary>
    /// Background and text color of one control state.
    /// </summary>
    public class GUIStyleState
    {
        /// <summary>Background image.</summary>
        public Texture2D background;
        /// <summary>Text color.</summary>
        public Color textColor = Color.white;

        internal GUIStyleState Copy()
        {
            return new GUIStyleState { background = background, textColor = textColor };
        }
    }

    /// <summary>
    /// How a control looks.
    /// </summary>
    public class GUIStyle
    {
        /// <summary>Control states.</summary>
        public GUIStyleState normal = new GUIStyleState(), onNormal = new GUIStyleState(),
            hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
        /// <summary>Inner and outer spacing.</summary>
        public RectOffset padding = new RectOffset(), margin = new RectOffset();
        /// <summary>Font size, 0 for the default.</summary>
        public int fontSize;
        /// <summary>Font weight.</summary>
        public FontStyle fontStyle;
        /// <summary>Whether text wraps.</summary>
        public bool wordWrap;
        /// <summary>Text alignment.</summary>
        public TextAnchor alignment;

        /// <summary>Creates an empty style.</summary>
        public GUIStyle()
        {
        }

        /// <summary>Copies a style, states included.</summary>
        public GUIStyle(GUIStyle other)
        {
            normal = other.normal.Copy();
            onNormal = other.onNormal.Copy();
            hover = other.hover.Copy();
            active = other.active.Copy();
            focused = other.focused.Copy();
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
            margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            wordWrap = other.wordWrap;
            alignment = other.alignment;
        }
    }

    /// <summary>
    /// The set of styles GUI controls use by default.
    /// </summary>
    public class GUISkin
    {
        /// <summary>Default styles.</summary>
        public GUIStyle label = new GUIStyle(), button = new GUIStyle(), textField = new GUIStyle(),
            textArea = new GUIStyle(), window = new GUIStyle(), box = new GUIStyle(), toggle = new GUIStyle(),
            horizontalSlider = new GUIStyle(), horizontalSliderThumb = new GUIStyle();

        /// <summary>Gives the toggle a box image, as the built-in skin does.</summary>
        public GUISkin()
        {
            toggle.normal.background = new Texture2D(2, 2);
        }
    }
}
