/*
 * Searches the text shown in the text viewer: every line that contains the query, ignoring case,
 * is listed with its line number, and "No matches" is shown when none does. An empty query lists
 * nothing. FocusSearchInput asks the next draw to focus the query field, because GUI.FocusControl
 * only acts inside OnGUI.
 */
using System;
using galdafen.UI.Core;
using UnityEngine;

namespace galdafen.UI.Windows
{
    /// <summary>
    /// Window that searches the text viewer's lines.
    /// </summary>
    public class SearchWindow : UIWindow
    {
        private string _query = "";
        private bool _focusRequested;
        private Vector2 _scrollPosition;

        /// <summary>
        /// Unique identifier for the window
        /// </summary>
        public override string Id => "SearchWindow";

        /// <summary>
        /// Display title for the window
        /// </summary>
        public override string Title => "Search";

        /// <summary>
        /// Keeps the manager and places the window.
        /// </summary>
        public override void Initialize(UIManager manager)
        {
            Manager = manager;
            WindowRect = new Rect(260, 20, 350, 300);
        }

        /// <summary>
        /// Focuses the query field on the next draw.
        /// </summary>
        public void FocusSearchInput()
        {
            _focusRequested = true;
        }

        /// <summary>
        /// Draws the query field and the matching lines.
        /// </summary>
        protected override void DrawContent()
        {
            if (_focusRequested)
            {
                GUI.FocusControl("SearchInput");
                _focusRequested = false;
            }
            GUI.SetNextControlName("SearchInput");
            _query = GUILayout.TextField(_query, UIStyles.TextField);
            if (_query.Length == 0)
                return;

            var viewer = Manager.GetWindow("TextViewerWindow") as TextViewerWindow;
            string[] lines = viewer?.Lines ?? new string[0];
            int matches = 0;
            _scrollPosition = GUILayout.BeginScrollView(_scrollPosition);
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].IndexOf(_query, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    GUILayout.Label($"{i + 1}: {lines[i]}", UIStyles.Description);
                    matches++;
                }
            }
            if (matches == 0)
            {
                GUILayout.Label("No matches", UIStyles.Warning);
            }
            GUILayout.EndScrollView();
        }
    }
}
