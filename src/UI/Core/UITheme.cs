/*
 * The overlay's look: the font size and text color that UIStyles builds its styles from, the
 * window style and the height of the title bar. The theme created last is the one UIStyles reads
 * through Instance. ApplyStyles puts the font size and text color on the skin's basic controls, so
 * controls drawn without a UIStyles style follow the theme as well.
 */
using UnityEngine;

namespace galdafen.UI.Core
{
    /// <summary>
    /// Colors and sizes of the overlay.
    /// </summary>
    public class UITheme
    {
        private static UITheme _instance;

        /// <summary>
        /// The theme created last; one is made on first read if none exists.
        /// </summary>
        public static UITheme Instance => _instance ?? (_instance = new UITheme());

        /// <summary>
        /// Base font size of labels, buttons and text fields.
        /// </summary>
        public int FontSize { get; set; } = 12;

        /// <summary>
        /// Text color of labels, buttons and text fields.
        /// </summary>
        public Color TextColor { get; set; } = new Color(0.9f, 0.9f, 0.9f);

        /// <summary>
        /// Height of the title bar, the area a window is dragged by.
        /// </summary>
        public float WindowTitleHeight => 25f;

        /// <summary>
        /// Creates a theme and makes it the current one.
        /// </summary>
        public UITheme()
        {
            _instance = this;
        }

        /// <summary>
        /// The style windows are drawn with.
        /// </summary>
        public GUIStyle GetWindowStyle()
        {
            return UIStyles.Window;
        }

        /// <summary>
        /// Puts the font size and text color on the skin's label, button, text field and text area.
        /// </summary>
        public void ApplyStyles()
        {
            foreach (var style in new[] { GUI.skin.label, GUI.skin.button, GUI.skin.textField, GUI.skin.textArea })
            {
                style.fontSize = FontSize;
                style.normal.textColor = TextColor;
            }
        }
    }
}
