/*
 * The menu's first window: one button for each tool window, which asks the manager to show it.
 * Its X closes the whole menu, which UIWindow does for the window with this Id.
 */
using galdafen.UI.Core;
using UnityEngine;

namespace galdafen.UI.Windows
{
    /// <summary>
    /// Main menu window.
    /// </summary>
    public class MainWindow : UIWindow
    {
        /// <summary>
        /// Button texts and the ids of the windows they open, in menu order.
        /// </summary>
        private static readonly string[,] _entries =
        {
            { "Search", "SearchWindow" },
            { "Text Viewer", "TextViewerWindow" },
            { "Command Console", "CommandConsoleWindow" },
            { "Settings", "SettingsWindow" }
        };

        /// <summary>
        /// Unique identifier for the window
        /// </summary>
        public override string Id => "MainWindow";

        /// <summary>
        /// Display title for the window
        /// </summary>
        public override string Title => "dorvolin";

        /// <summary>
        /// Keeps the manager and places the window at the top left.
        /// </summary>
        public override void Initialize(UIManager manager)
        {
            Manager = manager;
            WindowRect = new Rect(20, 20, 220, 200);
        }

        /// <summary>
        /// Draws one button for each tool window.
        /// </summary>
        protected override void DrawContent()
        {
            for (int i = 0; i < _entries.GetLength(0); i++)
            {
                if (GUILayout.Button(_entries[i, 0], UIStyles.LargeButton))
                {
                    Manager.ShowWindow(_entries[i, 1]);
                }
            }
        }
    }
}
