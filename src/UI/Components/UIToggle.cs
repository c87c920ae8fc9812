/*
 * A checkbox control with its own look: an empty box when off and a filled box when on. The two
 * textures are made on first use and shared by every toggle; DisposeCheckboxTextures destroys them
 * when the UI goes away, and the next draw makes them again.
 */
using galdafen.UI.Core;
using UnityEngine;

namespace galdafen.UI.Components
{
    /// <summary>
    /// Checkbox drawn with shared checked and unchecked textures.
    /// </summary>
    public static class UIToggle
    {
        private const int BoxSize = 14;
        private static Texture2D _checkedTexture;
        private static Texture2D _uncheckedTexture;

        /// <summary>
        /// Draws a checkbox with a label and returns its value, flipped when clicked.
        /// </summary>
        public static bool Draw(bool value, string label)
        {
            if (_checkedTexture == null)
            {
                _checkedTexture = MakeBoxTexture(true);
                _uncheckedTexture = MakeBoxTexture(false);
            }

            var style = new GUIStyle(UIStyles.Toggle);
            style.normal.background = _uncheckedTexture;
            style.onNormal.background = _checkedTexture;
            return GUILayout.Toggle(value, label, style);
        }

        /// <summary>
        /// Destroys the shared checkbox textures.
        /// </summary>
        public static void DisposeCheckboxTextures()
        {
            if (_checkedTexture != null) Object.Destroy(_checkedTexture);
            if (_uncheckedTexture != null) Object.Destroy(_uncheckedTexture);
            _checkedTexture = null;
            _uncheckedTexture = null;
        }

        private static Texture2D MakeBoxTexture(bool isChecked)
        {
            // A light two-pixel border; the inside is filled only when checked.
            Color[] pixels = new Color[BoxSize * BoxSize];
            for (int y = 0; y < BoxSize; y++)
            {
                for (int x = 0; x < BoxSize; x++)
                {
                    bool border = x < 2 || y < 2 || x >= BoxSize - 2 || y >= BoxSize - 2;
                    bool fill = isChecked && x >= 4 && y >= 4 && x < BoxSize - 4 && y < BoxSize - 4;
                    pixels[y * BoxSize + x] = border || fill ? new Color(0.9f, 0.9f, 0.9f, 1f) : Color.clear;
                }
            }

            Texture2D texture = new Texture2D(BoxSize, BoxSize);
            texture.SetPixels(pixels);
            texture.Apply();
            return texture;
        }
    }
}
