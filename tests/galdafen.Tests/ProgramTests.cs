/*
 * The program's jobs, run as a player runs them: the example loads the plugin and each command is
 * one frame; the assertions read what the frame drew, the config file and the logging system.
 */
using System;
using System.IO;
using galdafen.Configuration;
using galdafen.Logging;
using galdafen.UI.Core;
using UnityEngine;
using Xunit;

namespace galdafen.Tests
{
    /// <summary>
    /// Each command is one frame. The drawn text has one line per control, such as window "title"
    /// (x, y, width, height), label "text" [red] or field Name "text" focused.
    /// </summary>
    public class ProgramTests
    {
        [Fact]
        public void Load_BindsTheConfigStartsLoggingAtItsLevelAndShowsTheCornerLabels()
        {
            // The given config sets only LogLevel. Loading keeps Error and adds the missing [UI]
            // section with ToggleKey = B.
            using (var session = new Session("[Logging]\nLogLevel = Error\n"))
            {
                string config = File.ReadAllText(session.ConfigPath);
                Assert.Contains("[Logging]", config);
                Assert.Contains("LogLevel = Error", config);
                Assert.Contains("[UI]", config);
                Assert.Contains("ToggleKey = B", config);
                Assert.Equal(LogLevel.Error, LogManager.GetLogger("Load").MinimumLogLevel);
                // All five windows are registered at load even though none of them is drawn yet.
                foreach (string id in new[] { "MainWindow", "SearchWindow", "TextViewerWindow", "CommandConsoleWindow", "SettingsWindow" })
                {
                    Assert.NotNull(UIManager.Instance.GetWindow(id));
                }
                // With the menu closed, a frame draws only the two corner labels.
                Assert.Equal("label \"dorvolin v1.0.0\"\nlabel \"Press B for menu\"\n", session.Run("wait"));
            }
        }

        [Fact]
        public void ToggleKey_OpensAndClosesTheMenuAndIgnoresASecondPressWithinTheCooldown()
        {
            using (var session = new Session())
            {
                Assert.Contains("window \"dorvolin\"", session.Run("key B"));

                // This key press goes straight to PlayerLoop, so the frame advances only 0.2
                // seconds. The menu stays open, so the press fell within the cooldown, and the
                // next press through the session closes it.
                PlayerLoop.PressKey(KeyCode.B);
                Assert.Contains("window \"dorvolin\"", PlayerLoop.RunFrame(0.2f));

                Assert.DoesNotContain("window", session.Run("key B"));
            }
        }

        [Fact]
        public void ToggleKey_FromTheConfigOpensTheMenu()
        {
            using (var session = new Session("[UI]\nToggleKey = K\n"))
            {
                Assert.Contains("window \"dorvolin\"", session.Run("key K"));
            }
        }

        [Fact]
        public void CtrlF_ShowsTheSearchWindowWithItsInputFocused()
        {
            using (var session = new Session())
            {
                session.Run("key B");
                // F alone does nothing. Only Ctrl+F opens Search, with its empty input field
                // focused.
                Assert.DoesNotContain("window \"Search\"", session.Run("key F"));

                string drawn = session.Run("key ctrl+F");
                Assert.Contains("window \"Search\"", drawn);
                Assert.Contains("field SearchInput \"\" focused", drawn);
            }
        }

        [Fact]
        public void CtrlO_ShowsTheTextViewer()
        {
            using (var session = new Session())
            {
                session.Run("key B");
                Assert.Contains("window \"Text Viewer\"", session.Run("key ctrl+O"));
            }
        }

        [Fact]
        public void MainWindow_OpensEachToolAndItsCloseButtonClosesTheMenu()
        {
            using (var session = new Session())
            {
                session.Run("key B");
                // Each tool button on the main window opens that tool's window.
                foreach (string tool in new[] { "Search", "Text Viewer", "Command Console", "Settings" })
                {
                    Assert.Contains($"window \"{tool}\"", session.Run("click " + tool));
                }

                // Click picks the control with that text drawn last, which is the one on top. The
                // first X therefore closes Settings, the window opened last, and the menu stays
                // visible while the other tools remain.
                string drawn = session.Run("click X");
                Assert.DoesNotContain("window \"Settings\"", drawn);
                Assert.Contains("window \"Command Console\"", drawn);
                Assert.True(UIManager.Instance.IsVisible);

                // Four more X clicks close Command Console, Text Viewer, Search and then the main
                // window, which hides the menu.
                Assert.DoesNotContain("window", session.RunAll("click X", "click X", "click X", "click X"));
                Assert.False(UIManager.Instance.IsVisible);
            }
        }

        [Fact]
        public void TextViewer_ShowsAFileAndReportsAnEmptyPathOrAMissingFile()
        {
            using (var session = new Session())
            {
                // Folder is the working directory, so the relative path "notes.txt" resolves to
                // this file.
                File.WriteAllText(Path.Combine(session.Folder, "notes.txt"), "alpha\nbeta");
                session.RunAll("key B", "key ctrl+O");
                Assert.Contains("label \"Enter a file path\" [red]", session.Run("click Open"));

                string drawn = session.RunAll("click FilePathInput", "type notes.txt", "click Open");
                Assert.Contains("beta", drawn);
                Assert.DoesNotContain("[red]", drawn);

                // Typing more into the focused path field makes it name a missing file. The error
                // is shown while the text already loaded stays on screen.
                drawn = session.RunAll("type x", "click Open");
                Assert.Contains("Cannot open file", drawn);
                Assert.Contains("beta", drawn);
            }
        }

        [Fact]
        public void Search_ListsTheViewersMatchingLinesWithTheirNumbers()
        {
            using (var session = new Session())
            {
                // Search reads the lines of the file open in the text viewer, numbers them from 1
                // and ignores case.
                File.WriteAllText(Path.Combine(session.Folder, "lines.txt"), "Red apple\nblue sky\nred car");
                session.RunAll("key B", "key ctrl+O", "click FilePathInput", "type lines.txt", "click Open", "key ctrl+F");

                string drawn = session.Run("type RED");
                Assert.Contains("label \"1: Red apple\"", drawn);
                Assert.Contains("label \"3: red car\"", drawn);
                // The closing quote limits this check to a search result label, because the
                // viewer's own label also holds "blue sky" but followed by more text.
                Assert.DoesNotContain("blue sky\"", drawn);

                Assert.Contains("label \"No matches\"", session.Run("type zzz"));
            }
        }

        [Fact]
        public void CommandConsole_RunsItsCommandsAndReportsUnknownOnes()
        {
            using (var session = new Session())
            {
                session.RunAll("key B", "click Command Console", "click CommandInput");
                // Each command is typed into the focused CommandInput field and then run with a
                // click on Run.
                Func<string, string> command = text => session.RunAll("type " + text, "click Run");

                Assert.Contains("loglevel [level]", command("help"));
                Assert.Contains("window \"Settings\"", command("show SettingsWindow"));
                Assert.DoesNotContain("window \"Settings\"", command("hide SettingsWindow"));
                Assert.Contains("label \"Log level set to Error\"", command("loglevel error"));
                Assert.Equal(LogLevel.Error, ConfigManager.GetLogLevel());
                Assert.Contains("label \"Log level: Error\"", command("loglevel"));
                Assert.Contains("label \"Unknown log level: loud\"", command("loglevel loud"));
                Assert.Contains("label \"Unknown command: dance (type help)\"", command("dance"));

                // After clear, no label starting with ">" is drawn, and clicking Run again adds
                // none.
                Assert.DoesNotContain("label \">", command("clear"));
                Assert.DoesNotContain("label \">", session.Run("click Run"));
            }
        }

        [Fact]
        public void Settings_SavesAndAppliesTheLogLevelTheToggleKeyAndTheCornerLabels()
        {
            using (var session = new Session())
            {
                session.RunAll("key B", "click Settings");
                // Choosing a level marks its button green, saves it to the config and applies it
                // to the loggers and to the plugin's legacy level, Verbose for Info.
                Assert.Contains("button \"Info\" [green]", session.Run("click Info"));
                Assert.Contains("LogLevel = Info", File.ReadAllText(session.ConfigPath));
                Assert.Equal(LogLevel.Info, LogManager.GetLogger("Settings").MinimumLogLevel);
                Assert.Equal(LoggingLevel.Verbose, PluginBase._Instance.CurrentLoggingLevel);

                // A typed lowercase "k" is accepted as K and saved. After that, K instead of B
                // closes the menu.
                Assert.Contains("label \"Toggle key: K\"", session.RunAll("click ToggleKeyInput", "type k", "click Apply"));
                Assert.Contains("ToggleKey = K", File.ReadAllText(session.ConfigPath));
                Assert.DoesNotContain("window", session.Run("key K"));

                // An unknown key name shows a red error and leaves both the key and the file at K.
                string drawn = session.RunAll("key K", "type nope", "click Apply");
                Assert.Contains("label \"Unknown key: 'nope'\" [red]", drawn);
                Assert.Contains("label \"Toggle key: K\"", drawn);
                Assert.Contains("ToggleKey = K", File.ReadAllText(session.ConfigPath));

                drawn = session.Run("click Show corner labels");
                Assert.Contains("toggle \"Show corner labels\" off", drawn);
                Assert.DoesNotContain("dorvolin v1.0.0", drawn);
            }
        }

        [Fact]
        public void Windows_AreDraggedByTheTitleBarAndResizedByAnEdgeWithAResizeCursor()
        {
            using (var session = new Session())
            {
                session.RunAll("key B", "key ctrl+O");
                // Dragging the title bar by (100, 100) moves the window without resizing it, so it
                // started at (260, 60).
                Assert.Contains("window \"Text Viewer\" (360, 160, 500, 400)", session.Run("drag 300 70 400 170"));

                Assert.Contains("cursor: custom", session.Run("move 364 300"));
                // The pointer at x 364 lies near the left edge at 360, which shows the resize
                // cursor. Dragging that edge 50 pixels left gives x 310 and width 550, so the
                // right edge stays at 860.
                Assert.Contains("window \"Text Viewer\" (310, 160, 550, 400)", session.Run("drag 364 300 314 300"));
                Assert.DoesNotContain("cursor", session.Run("move 600 300"));
            }
        }

        [Fact]
        public void ScreenSizeChange_MovesWindowsBackOnScreen()
        {
            using (var session = new Session())
            {
                session.RunAll("key B", "key ctrl+O");
                // After the screen shrinks to 200 by 100, both windows keep their sizes and get
                // new positions.
                string drawn = session.Run("screen 200 100");
                Assert.Contains("window \"Text Viewer\" (150, 50, 500, 400)", drawn);
                Assert.Contains("window \"dorvolin\" (20, 20, 220, 200)", drawn);
            }
        }

        [Fact]
        public void Quit_DestroysTheUiAndItsTexturesAndShutsLoggingDown()
        {
            // The session is not in a using block, so its log and the texture can still be checked
            // after Dispose.
            var session = new Session();
            Texture2D windowBackground;
            try
            {
                session.RunAll("key B", "click Settings");
                windowBackground = UIStyles.Window.normal.background;
            }
            finally
            {
                session.Dispose();
            }
            string log = session.Log.ToString();

            // The reference is still held, yet Unity-style equality reports it as null, which
            // shows that the texture was destroyed on quit.
            Assert.False(ReferenceEquals(windowBackground, null));
            Assert.True(windowBackground == null);
            Assert.Null(UIManager.Instance);
            Assert.Contains("UIToggle checkbox textures disposed", log);
            Assert.Contains("UIManager destroyed", log);
            Assert.Throws<InvalidOperationException>(() => LogManager.GetLogger("AfterQuit"));
        }
    }
}
