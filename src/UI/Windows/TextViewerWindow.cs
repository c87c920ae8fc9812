/*
 * Shows the text of a file: a path field, an Open button and the text in a scroll view. An empty
 * path, or a file that cannot be read, shows the reason in red and keeps the text shown before.
 * SearchWindow searches the lines shown here.
 */
using System;
using System.IO;
using galdafen.UI.Core;
using UnityEngine;

namespace galdafen.UI.Windows
{
    /// <summary>
    /// Resizable window that shows a text file.
    /// </summary>
    public class TextViewerWindow : UIWindow
    {
        private string _path = "";
        private string _text = "";
        private string _error;
        private Vector2 _scrollPosition;

        /// <summary>
        /// Unique identifier for the window
        /// </summary>
        public override string Id => "TextViewerWindow";

        /// <summary>
        /// Display title for the window
        /// </summary>
        public override string Title => "Text Viewer";

        /// <summary>
        /// The viewer can be resized by its edges and corners.
        /// </summary>
        protected override bool IsResizable => true;

        /// <summary>
        /// The lines of the text shown.
        /// </summary>
        public string[] Lines => _text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);

        /// <summary>
        /// Keeps the manager and places the window.
        /// </summary>
        public override void Initialize(UIManager manager)
        {
            Manager = manager;
            WindowRect = new Rect(260, 60, 500, 400);
        }

        /// <summary>
        /// Draws the path field, the Open button, any error and the text.
        /// </summary>
        protected override void DrawContent()
        {
            GUILayout.BeginHorizontal();
            GUI.SetNextControlName("FilePathInput");
            _path = GUILayout.TextField(_path, UIStyles.TextField);
            if (GUILayout.Button("Open", UIStyles.Button, GUILayout.Width(60)))
            {
                OpenFile();
            }
            GUILayout.EndHorizontal();

            if (_error != null)
            {
                GUILayout.Label(_error, UIStyles.Error);
            }

            _scrollPosition = GUILayout.BeginScrollView(_scrollPosition);
            if (_text.Length > 0)
            {
                GUILayout.Label(_text, UIStyles.Description);
            }
            GUILayout.EndScrollView();
        }

        /// <summary>
        /// Reads the file at the path; on failure only the error changes.
        /// </summary>
        private void OpenFile()
        {
            if (string.IsNullOrWhiteSpace(_path))
            {
                _error = "Enter a file path";
                return;
            }

            try
            {
                _text = File.ReadAllText(_path.Trim());
                _error = null;
                UIManager.Logger?.LogInfo($"Text viewer opened {_path.Trim()}");
            }
            catch (Exception ex)
            {
                _error = "Cannot open file: " + ex.Message;
            }
        }
    }
}
