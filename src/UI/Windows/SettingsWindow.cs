/*
 * The overlay's settings: the log level as one button per level, the current one in green; the
 * toggle key, typed by name and applied to the config file and the manager at once; and whether
 * the corner labels are shown. A key name that is empty or unknown shows an error and changes
 * nothing.
 */
using System;
using galdafen.Configuration;
using galdafen.Logging;
using galdafen.UI.Components;
using galdafen.UI.Core;
using UnityEngine;

namespace galdafen.UI.Windows
{
    /// <summary>
    /// Window for the log level, the toggle key and the corner labels.
    /// </summary>
    public class SettingsWindow : UIWindow
    {
        private string _keyInput = "";
        private string _keyError;
        private bool _showLabels = true;

        /// <summary>
        /// Unique identifier for the window
        /// </summary>
        public override string Id => "SettingsWindow";

        /// <summary>
        /// Display title for the window
        /// </summary>
        public override string Title => "Settings";

        /// <summary>
        /// Keeps the manager and places the window.
        /// </summary>
        public override void Initialize(UIManager manager)
        {
            Manager = manager;
            WindowRect = new Rect(260, 140, 350, 420);
        }

        /// <summary>
        /// Draws the log level buttons, the toggle key field and the corner label toggle.
        /// </summary>
        protected override void DrawContent()
        {
            GUILayout.Label("Log level", UIStyles.Subheader);
            LogLevel current = ConfigManager.GetLogLevel();
            foreach (LogLevel level in Enum.GetValues(typeof(LogLevel)))
            {
                GUIStyle style = level == current ? UIStyles.CreateSuccessStyle(UIStyles.Button) : UIStyles.Button;
                if (GUILayout.Button(level.ToString(), style))
                {
                    ConfigManager.SetLogLevel(level);
                    UIManager.Logger?.LogInfo($"Log level set to {level}");
                }
            }

            GUILayout.Label($"Toggle key: {Manager.ToggleKey}", UIStyles.Subheader);
            GUILayout.BeginHorizontal();
            GUI.SetNextControlName("ToggleKeyInput");
            _keyInput = GUILayout.TextField(_keyInput, UIStyles.TextField);
            if (GUILayout.Button("Apply", UIStyles.Button, GUILayout.Width(60)))
            {
                ApplyToggleKey();
            }
            GUILayout.EndHorizontal();
            if (_keyError != null)
            {
                GUILayout.Label(_keyError, UIStyles.Error);
            }

            bool showLabels = UIToggle.Draw(_showLabels, "Show corner labels");
            if (showLabels != _showLabels)
            {
                _showLabels = showLabels;
                Manager.SetShowAlwaysVisibleLabels(showLabels);
            }
        }

        /// <summary>
        /// Saves and applies the typed toggle key, or shows why it was refused.
        /// </summary>
        private void ApplyToggleKey()
        {
            string name = _keyInput.Trim();
            if (Enum.TryParse(name, true, out KeyCode key) && Enum.IsDefined(typeof(KeyCode), key) && key != KeyCode.None)
            {
                ConfigManager.SetToggleKey(key);
                Manager.ToggleKey = key;
                _keyInput = "";
                _keyError = null;
                UIManager.Logger?.LogInfo($"Toggle key set to {key}");
            }
            else
            {
                _keyError = $"Unknown key: '{name}'";
            }
        }
    }
}
