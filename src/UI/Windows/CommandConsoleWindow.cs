/*
 * A small command line for the overlay: output lines in a scroll view, an input field and a Run
 * button. Each command is echoed as "> command". help lists the commands, show and hide open and
 * close a window by id, loglevel prints or sets the log level through ConfigManager, and clear
 * empties the output. Unknown commands and levels are reported; an empty input does nothing.
 */
using System;
using System.Collections.Generic;
using galdafen.Configuration;
using galdafen.Logging;
using galdafen.UI.Core;
using UnityEngine;

namespace galdafen.UI.Windows
{
    /// <summary>
    /// Resizable window that runs typed commands.
    /// </summary>
    public class CommandConsoleWindow : UIWindow
    {
        private readonly List<string> _output = new List<string>();
        private string _input = "";
        private Vector2 _scrollPosition;

        /// <summary>
        /// Unique identifier for the window
        /// </summary>
        public override string Id => "CommandConsoleWindow";

        /// <summary>
        /// Display title for the window
        /// </summary>
        public override string Title => "Command Console";

        /// <summary>
        /// The console can be resized by its edges and corners.
        /// </summary>
        protected override bool IsResizable => true;

        /// <summary>
        /// Keeps the manager and places the window.
        /// </summary>
        public override void Initialize(UIManager manager)
        {
            Manager = manager;
            WindowRect = new Rect(260, 100, 500, 350);
        }

        /// <summary>
        /// Draws the output, the input field and the Run button.
        /// </summary>
        protected override void DrawContent()
        {
            _scrollPosition = GUILayout.BeginScrollView(_scrollPosition);
            foreach (string line in _output)
            {
                GUILayout.Label(line, UIStyles.Description);
            }
            GUILayout.EndScrollView();

            GUILayout.BeginHorizontal();
            GUI.SetNextControlName("CommandInput");
            _input = GUILayout.TextField(_input, UIStyles.TextField);
            if (GUILayout.Button("Run", UIStyles.Button, GUILayout.Width(60)))
            {
                RunCommand(_input);
                _input = "";
            }
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Runs one command line and writes its result to the output.
        /// </summary>
        private void RunCommand(string input)
        {
            string command = input.Trim();
            if (command.Length == 0)
                return;

            _output.Add("> " + command);
            UIManager.Logger?.LogInfo($"Console command: {command}");
            string[] parts = command.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string argument = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0].ToLowerInvariant())
            {
                case "help":
                    _output.Add("help: list the commands");
                    _output.Add("show <window id>, hide <window id>: MainWindow, SearchWindow, TextViewerWindow, CommandConsoleWindow, SettingsWindow");
                    _output.Add("loglevel [level]: print or set the log level (Trace, Debug, Info, Warning, Error, Fatal, None)");
                    _output.Add("clear: empty this output");
                    break;
                case "show":
                    Manager.ShowWindow(argument);
                    break;
                case "hide":
                    Manager.HideWindow(argument);
                    break;
                case "loglevel":
                    if (argument.Length == 0)
                    {
                        _output.Add($"Log level: {ConfigManager.GetLogLevel()}");
                    }
                    else if (Enum.TryParse(argument, true, out LogLevel level) && Enum.IsDefined(typeof(LogLevel), level))
                    {
                        ConfigManager.SetLogLevel(level);
                        _output.Add($"Log level set to {level}");
                    }
                    else
                    {
                        _output.Add($"Unknown log level: {argument}");
                    }
                    break;
                case "clear":
                    _output.Clear();
                    break;
                default:
                    _output.Add($"Unknown command: {parts[0]} (type help)");
                    break;
            }
        }
    }
}
