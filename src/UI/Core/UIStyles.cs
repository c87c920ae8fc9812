/*
 * Supplies the IMGUI styles the overlay draws with. Some styles are built once on first read,
 * cached in private static fields and given dark solid-color backgrounds from MakeTexture. Others
 * are rebuilt on every read from GUI.skin and the current UITheme font size and text color. Helper
 * methods copy a given style and recolor its text for success, error, warning or disabled states.
 * Cleanup walks the cached fields by reflection and destroys the background textures that
 * MakeTexture made for them; textures copied from the skin stay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace galdafen.UI.Core
{
    /// <summary>
    /// Every getter copies from or returns GUI.skin, so these properties should be read during an
    /// OnGUI pass, where the skin is available.
    /// </summary>
    public static class UIStyles
    {
        /// <summary>
        /// Backing caches for the lazily built styles; a null field means that style has not been
        /// built yet. Cleanup finds textures only through private static GUIStyle fields like
        /// these.
        /// </summary>
        private static GUIStyle _window;
        private static GUIStyle _header;
        private static GUIStyle _subheader;
        private static GUIStyle _description;
        private static GUIStyle _button;
        private static GUIStyle _largeButton;
        private static GUIStyle _textField;
        private static GUIStyle _textArea;
        private static GUIStyle _error;
        private static GUIStyle _warning;
        private static GUIStyle _success;
        private static GUIStyle _smallText;
        private static GUIStyle _tooltip;
        private static GUIStyle _toggle;
        
        private static GUIStyle _valueField;
        private static GUIStyle _rangeLabel;

        /// <summary>
        /// Every texture MakeTexture created; Cleanup destroys only these.
        /// </summary>
        private static readonly HashSet<Texture2D> _madeTextures = new HashSet<Texture2D>();

        public static GUIStyle Window
        {
            get
            {
                // Built only once, so later reads return the same instance, and any change a
                // caller makes to it affects every window that uses it.
                if (_window == null)
                {
                    _window = new GUIStyle(GUI.skin.window);
                    // The normal and onNormal states each get their own 2x2 near-black texture at
                    // 95% opacity.
                    _window.normal.background = MakeTexture(2, 2, new Color(0.1f, 0.1f, 0.1f, 0.95f));
                    _window.onNormal.background = MakeTexture(2, 2, new Color(0.1f, 0.1f, 0.1f, 0.95f));
                    // Top padding of 25, against 10 on the other sides, leaves room at the top of
                    // the window where its title is drawn.
                    _window.padding = new RectOffset(10, 10, 25, 10);
                    _window.fontSize = 12;
                }
                return _window;
            }
        }

        public static GUIStyle Header
        {
            get
            {
                // Rebuilt on every read, so it follows the current UITheme values; a theme font
                // size of 12 gives a bold size of 16 here.
                var style = new GUIStyle(GUI.skin.label);
                style.fontSize = UITheme.Instance.FontSize + 4;
                style.fontStyle = FontStyle.Bold;
                style.normal.textColor = UITheme.Instance.TextColor;
                return style;
            }
        }

        public static GUIStyle Subheader
        {
            get
            {
                var style = new GUIStyle(GUI.skin.label);
                // Two above the theme size, so 14 for a theme size of 12, one step below Header.
                style.fontSize = UITheme.Instance.FontSize + 2;
                style.fontStyle = FontStyle.Bold;
                style.normal.textColor = UITheme.Instance.TextColor;
                return style;
            }
        }

        public static GUIStyle Description
        {
            get
            {
                var style = new GUIStyle(GUI.skin.label);
                style.fontSize = UITheme.Instance.FontSize;
                // Word wrap lets long descriptions break across lines instead of running past the
                // available width.
                style.wordWrap = true;
                style.normal.textColor = UITheme.Instance.TextColor;
                return style;
            }
        }

        public static GUIStyle Button
        {
            get
            {
                // Only the normal text color is set, so the hover and active states keep the
                // skin's own colors.
                var style = new GUIStyle(GUI.skin.button);
                style.fontSize = UITheme.Instance.FontSize;
                style.normal.textColor = UITheme.Instance.TextColor;
                return style;
            }
        }

        public static GUIStyle LargeButton
        {
            get
            {
                // Padding of 10 at the sides and 5 at the top and bottom makes this button larger
                // than Button, along with the bigger bold font.
                var style = new GUIStyle(GUI.skin.button);
                style.fontSize = UITheme.Instance.FontSize + 2;
                style.fontStyle = FontStyle.Bold;
                style.normal.textColor = UITheme.Instance.TextColor;
                style.padding = new RectOffset(10, 10, 5, 5);
                return style;
            }
        }

        public static GUIStyle TextField
        {
            get
            {
                var style = new GUIStyle(GUI.skin.textField);
                style.fontSize = UITheme.Instance.FontSize;
                style.normal.textColor = UITheme.Instance.TextColor;
                return style;
            }
        }

        public static GUIStyle TextArea
        {
            get
            {
                var style = new GUIStyle(GUI.skin.textArea);
                style.fontSize = UITheme.Instance.FontSize;
                style.normal.textColor = UITheme.Instance.TextColor;
                style.wordWrap = true;
                return style;
            }
        }

        public static GUIStyle HorizontalSlider
        {
            get
            {
                // Returns the skin's own style rather than a copy, so changing it changes the
                // slider look for everything drawn with this skin.
                return GUI.skin.horizontalSlider;
            }
        }

        public static GUIStyle HorizontalSliderThumb
        {
            get
            {
                return GUI.skin.horizontalSliderThumb;
            }
        }

        public static GUIStyle Error
        {
            get
            {
                var style = new GUIStyle(GUI.skin.label);
                // Fixed red regardless of theme; only the font size comes from UITheme.
                style.normal.textColor = Color.red;
                style.fontSize = UITheme.Instance.FontSize;
                style.fontStyle = FontStyle.Bold;
                style.wordWrap = true;
                return style;
            }
        }

        public static GUIStyle Warning
        {
            get
            {
                var style = new GUIStyle(GUI.skin.label);
                style.normal.textColor = Color.yellow;
                style.fontSize = UITheme.Instance.FontSize;
                style.fontStyle = FontStyle.Bold;
                style.wordWrap = true;
                return style;
            }
        }

        public static GUIStyle Success
        {
            get
            {
                var style = new GUIStyle(GUI.skin.label);
                style.normal.textColor = Color.green;
                style.fontSize = UITheme.Instance.FontSize;
                style.fontStyle = FontStyle.Bold;
                style.wordWrap = true;
                return style;
            }
        }

        public static GUIStyle SmallText
        {
            get
            {
                // Cached with a fixed size of 10 and gray text, so unlike the label styles above
                // it does not follow UITheme.
                if (_smallText == null)
                {
                    _smallText = new GUIStyle(GUI.skin.label);
                    _smallText.fontSize = 10;
                    _smallText.normal.textColor = new Color(0.7f, 0.7f, 0.7f);
                    _smallText.padding = new RectOffset(2, 2, 0, 0);
                    _smallText.margin = new RectOffset(0, 0, 0, 0);
                    _smallText.wordWrap = true;
                }
                return _smallText;
            }
        }

        public static GUIStyle Tooltip
        {
            get
            {
                // Uses the same near-black 95% background as Window, but as its own texture
                // object.
                if (_tooltip == null)
                {
                    _tooltip = new GUIStyle(GUI.skin.box);
                    _tooltip.normal.background = MakeTexture(2, 2, new Color(0.1f, 0.1f, 0.1f, 0.95f));
                    _tooltip.normal.textColor = Color.white;
                    _tooltip.fontSize = 12;
                    _tooltip.padding = new RectOffset(8, 8, 4, 4);
                    _tooltip.margin = new RectOffset(0, 0, 0, 0);
                    _tooltip.wordWrap = true;
                    _tooltip.alignment = TextAnchor.MiddleLeft;
                }
                return _tooltip;
            }
        }

        public static GUIStyle Toggle
        {
            get
            {
                if (_toggle == null)
                {
                    // Left padding of 20 keeps the label text clear of the check box that the
                    // toggle draws at its left edge.
                    _toggle = new GUIStyle(GUI.skin.toggle);
                    _toggle.fontSize = 12;
                    _toggle.normal.textColor = Color.white;
                    // Text stays white in both the unchecked (normal) and checked (onNormal)
                    // states.
                    _toggle.onNormal.textColor = Color.white;
                    _toggle.padding = new RectOffset(20, 4, 2, 2);
                    _toggle.margin = new RectOffset(0, 0, 2, 2);
                }
                return _toggle;
            }
        }
        
        public static GUIStyle ValueField
        {
            get
            {
                if (_valueField == null)
                {
                    _valueField = new GUIStyle(GUI.skin.textField);
                    _valueField.fontSize = 12;
                    // Right alignment keeps numeric values lined up on their right edge.
                    _valueField.alignment = TextAnchor.MiddleRight;
                    _valueField.padding = new RectOffset(5, 5, 4, 4);
                    _valueField.margin = new RectOffset(0, 0, 2, 2);
                    _valueField.normal.textColor = new Color(0.9f, 0.9f, 0.9f);
                    _valueField.normal.background = MakeTexture(2, 2, new Color(0.2f, 0.2f, 0.2f, 0.9f));
                    // The focused background is a slightly lighter gray (0.25 against 0.2), so the
                    // field being edited stands out.
                    _valueField.focused.background = MakeTexture(2, 2, new Color(0.25f, 0.25f, 0.25f, 0.95f));
                }
                return _valueField;
            }
        }

        public static GUIStyle RangeLabel
        {
            get
            {
                if (_rangeLabel == null)
                {
                    _rangeLabel = new GUIStyle(GUI.skin.label);
                    _rangeLabel.fontSize = 11;
                    _rangeLabel.normal.textColor = new Color(0.7f, 0.7f, 0.7f);
                    _rangeLabel.padding = new RectOffset(5, 5, 2, 2);
                    _rangeLabel.margin = new RectOffset(0, 0, 2, 2);
                }
                return _rangeLabel;
            }
        }

        public static GUIStyle CreateSuccessStyle(GUIStyle baseStyle)
        {
            // Copies the base style, so the caller's style is unchanged. Normal, hover and active
            // all turn green, so the color holds while the control is hovered or pressed.
            var successStyle = new GUIStyle(baseStyle);
            successStyle.normal.textColor = Color.green;
            successStyle.hover.textColor = Color.green;
            successStyle.active.textColor = Color.green;
            successStyle.fontStyle = FontStyle.Bold;
            return successStyle;
        }
        
        public static GUIStyle SuccessStyle(GUIStyle baseStyle)
        {
            // Same result as CreateSuccessStyle; each call returns a new copy.
            return CreateSuccessStyle(baseStyle);
        }

        public static GUIStyle CreateErrorStyle(GUIStyle baseStyle)
        {
            var errorStyle = new GUIStyle(baseStyle);
            // Only the normal state is recolored, so hover and active keep the base style's
            // colors; the same holds for CreateWarningStyle and Disabled.
            errorStyle.normal.textColor = Color.red;
            return errorStyle;
        }

        public static GUIStyle CreateWarningStyle(GUIStyle baseStyle)
        {
            var warningStyle = new GUIStyle(baseStyle);
            warningStyle.normal.textColor = Color.yellow;
            return warningStyle;
        }

        public static GUIStyle Disabled(GUIStyle baseStyle)
        {
            var disabledStyle = new GUIStyle(baseStyle);
            // Only the text color changes; the style alone does not stop a control drawn with it
            // from reacting to input.
            disabledStyle.normal.textColor = Color.gray;
            return disabledStyle;
        }

        private static Texture2D MakeTexture(int width, int height, Color color)
        {
            // One entry per pixel, so a 2x2 request fills 4 entries with the same color.
            Color[] pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = color;
            }
            Texture2D texture = new Texture2D(width, height);
            texture.SetPixels(pixels);
            // Apply uploads the pixels set above to the GPU; until it runs, the texture does not
            // show them.
            texture.Apply();
            _madeTextures.Add(texture);
            return texture;
        }

        public static void Cleanup()
        {
            // Clean up any created textures
            var fields = typeof(UIStyles).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            foreach (var field in fields)
            {
                if (field.FieldType == typeof(GUIStyle))
                {
                    var style = field.GetValue(null) as GUIStyle;
                    // Caches that were never built are still null and are skipped.
                    if (style != null)
                    {
                        if (_madeTextures.Contains(style.normal.background)) UnityEngine.Object.Destroy(style.normal.background);
                        if (_madeTextures.Contains(style.onNormal.background)) UnityEngine.Object.Destroy(style.onNormal.background);
                        if (_madeTextures.Contains(style.hover.background)) UnityEngine.Object.Destroy(style.hover.background);
                        if (_madeTextures.Contains(style.active.background)) UnityEngine.Object.Destroy(style.active.background);
                        if (_madeTextures.Contains(style.focused.background)) UnityEngine.Object.Destroy(style.focused.background);
                    }
                }
            }
        }
    }
}
