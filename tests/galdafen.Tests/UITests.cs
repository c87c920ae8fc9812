/*
 * The UI's public calls: UIInputHandler bindings, UIManager's windows, queues and labels, window
 * resizing, and UIStyles following the theme. Frames are run through the Unity stand-in's player
 * loop.
 */
using galdafen.UI.Core;
using galdafen.UI.Windows;
using UnityEngine;
using Xunit;

namespace galdafen.Tests
{
    /// <summary>
    /// Runs the UI classes frame by frame through PlayerLoop and checks both their state and the
    /// text each frame returns, which lists what was drawn as window and label lines. Each test
    /// builds its own components on new GameObjects, queues key presses or mouse events, then calls
    /// RunFrame before asserting. UIManager only applies window registrations and show requests on
    /// the next frame, so the tests run a frame between a request and the check that depends on it.
    /// The style test changes the shared theme and resets it to defaults in a finally block so
    /// other tests see the default styles.
    /// </summary>
    public class UITests
    {
        /// <summary>
        /// A minimal non-essential window whose Id and Title are both "Plain", so it can be found
        /// by Id and spotted in the drawn output.
        /// </summary>
        private class PlainWindow : UIWindow
        {
            public override string Id => "Plain";
            public override string Title => "Plain";

            /// <summary>
            /// Sets the manager and a fixed 200x150 rectangle at the origin, giving the window a
            /// known starting size.
            /// </summary>
            public override void Initialize(UIManager manager)
            {
                Manager = manager;
                WindowRect = new Rect(0, 0, 200, 150);
            }

            protected override void DrawContent()
            {
            }
        }

        /// <summary>
        /// Queues one key press with any held modifiers and runs a single frame, so bindings fire
        /// before the next assertion. It returns that frame's drawn text, which the callers here
        /// ignore.
        /// </summary>
        private static string Press(KeyCode key, params KeyCode[] modifiers)
        {
            PlayerLoop.PressKey(key, modifiers);
            return PlayerLoop.RunFrame(1f);
        }

        [Fact]
        public void InputHandler_RunsKeyAndCombinationBindingsUntilUnbound()
        {
            using (new ConsoleCapture())
            {
                var handler = new GameObject("input").AddComponent<UIInputHandler>();
                int keyPresses = 0, saves = 0;
                handler.BindKey(KeyCode.K, () => keyPresses++);
                handler.BindKeyCombination(new KeyCombination(KeyCode.S, KeyCode.LeftControl), () => saves++);

                // K fires its plain binding. S alone does not fire Ctrl+S. Ctrl+Shift+S does not
                // fire it either, because the extra modifier makes a different combination.
                Press(KeyCode.K);
                Press(KeyCode.S);
                Press(KeyCode.S, KeyCode.LeftControl, KeyCode.LeftShift);
                Assert.Equal(1, keyPresses);
                Assert.Equal(1, saves);

                // Unbinding K stops further K presses from counting. ClearBindings then removes
                // the Ctrl+S binding, so both counters stay at 1.
                handler.UnbindKey(KeyCode.K);
                Press(KeyCode.K);
                handler.ClearBindings();
                Press(KeyCode.S, KeyCode.LeftControl);
                Assert.Equal(1, keyPresses);
                Assert.Equal(1, saves);
            }
        }

        [Fact]
        public void KeyCombination_WithModifiersInAnotherOrderReplacesTheBinding()
        {
            using (new ConsoleCapture())
            {
                var handler = new GameObject("input").AddComponent<UIInputHandler>();
                int first = 0, second = 0;
                // Both combinations hold the same key and modifiers in a different order. The
                // second call replaces the first binding rather than adding one, so only the
                // second counter reaches 1.
                handler.BindKeyCombination(new KeyCombination(KeyCode.S, KeyCode.LeftControl, KeyCode.LeftShift), () => first++);
                handler.BindKeyCombination(new KeyCombination(KeyCode.S, KeyCode.LeftShift, KeyCode.LeftControl), () => second++);

                Press(KeyCode.S, KeyCode.LeftControl, KeyCode.LeftShift);
                Assert.Equal(0, first);
                Assert.Equal(1, second);
                // A combination with an extra modifier is a different key, not a looser match.
                Assert.NotEqual(new KeyCombination(KeyCode.S, KeyCode.LeftControl), new KeyCombination(KeyCode.S, KeyCode.LeftControl, KeyCode.LeftShift));
            }
        }

        [Fact]
        public void UIManager_QueuesRegistrationsAndShowRequestsToTheNextOnGUI()
        {
            using (new ConsoleCapture())
            {
                var manager = new GameObject("ui").AddComponent<UIManager>();
                // Adding a second UIManager leaves Instance pointing at the first one.
                new GameObject("copy").AddComponent<UIManager>();
                Assert.Same(manager, UIManager.Instance);
                var search = new SearchWindow();
                manager.RegisterWindow(search);
                // Registration is queued, so the window cannot be found until a frame has run.
                Assert.Null(manager.GetWindow("SearchWindow"));
                PlayerLoop.RunFrame(1f);
                Assert.Same(search, manager.GetWindow("SearchWindow"));

                manager.ShowWindow("SearchWindow");
                // The show request is also queued. Visibility turns true only once the frame draws
                // the "Search" window.
                Assert.False(manager.IsWindowVisible("SearchWindow"));
                Assert.Contains("window \"Search\"", PlayerLoop.RunFrame(1f));
                Assert.True(manager.IsWindowVisible("SearchWindow"));

                // Toggling hides a visible window, and the frame draws no "Search" window. The
                // second toggle shows it again.
                manager.ToggleWindow("SearchWindow");
                Assert.DoesNotContain("window \"Search\"", PlayerLoop.RunFrame(1f));
                manager.ToggleWindow("SearchWindow");
                PlayerLoop.RunFrame(1f);
                // Visibility reads false straight after HideWindow, with no frame in between.
                manager.HideWindow("SearchWindow");
                Assert.False(manager.IsWindowVisible("SearchWindow"));
            }
        }

        [Fact]
        public void UIManager_UnregistersOnlyNonEssentialWindowsAndRecreatesAMissingEssentialOne()
        {
            using (new ConsoleCapture())
            {
                var manager = new GameObject("ui").AddComponent<UIManager>();
                manager.RegisterWindow(new MainWindow());
                manager.RegisterWindow(new PlainWindow());
                // TextViewerWindow was never registered here, yet after a frame it can be shown
                // and reads visible.
                manager.ShowWindow("TextViewerWindow");
                PlayerLoop.RunFrame(1f);
                manager.ShowWindow("MainWindow");
                manager.ShowWindow("Plain");
                PlayerLoop.RunFrame(1f);
                Assert.True(manager.IsWindowVisible("TextViewerWindow"));

                // Unregistering MainWindow keeps it available but hidden. Unregistering Plain
                // removes it, so GetWindow returns null.
                manager.UnregisterWindow("MainWindow");
                manager.UnregisterWindow("Plain");
                Assert.NotNull(manager.GetWindow("MainWindow"));
                Assert.False(manager.IsWindowVisible("MainWindow"));
                Assert.Null(manager.GetWindow("Plain"));
            }
        }

        [Fact]
        public void UIManager_DrawsVisibleWindowsInOrderAndFollowsItsVisibility()
        {
            using (new ConsoleCapture())
            {
                var manager = new GameObject("ui").AddComponent<UIManager>();
                var main = new MainWindow();
                manager.RegisterWindow(main);
                manager.RegisterWindow(new PlainWindow());
                PlayerLoop.RunFrame(1f);
                manager.ShowWindow("MainWindow");
                manager.ShowWindow("Plain");
                string drawn = PlayerLoop.RunFrame(1f);
                // Windows are drawn in registration order, so the main window (title "dorvolin")
                // comes before Plain.
                Assert.True(drawn.IndexOf("window \"dorvolin\"") < drawn.IndexOf("window \"Plain\""));

                // BringToFront moves the main window to the end of the draw order, so it is drawn
                // last and appears on top.
                manager.BringToFront(main);
                drawn = PlayerLoop.RunFrame(1f);
                Assert.True(drawn.IndexOf("window \"Plain\"") < drawn.IndexOf("window \"dorvolin\""));

                // SetVisibility(false) suppresses every window line in the next frame.
                manager.SetVisibility(false);
                Assert.DoesNotContain("window", PlayerLoop.RunFrame(1f));
                // Forcing visibility off and back on restores the main window only. Plain stays
                // undrawn.
                manager.ForceVisibility(false);
                manager.ForceVisibility(true);
                drawn = PlayerLoop.RunFrame(1f);
                Assert.Contains("window \"dorvolin\"", drawn);
                Assert.DoesNotContain("window \"Plain\"", drawn);
            }
        }

        [Fact]
        public void UIManager_KeepsWindowsOnScreenAndDrawsItsCornerLabels()
        {
            using (new ConsoleCapture())
            {
                var manager = new GameObject("ui").AddComponent<UIManager>();
                var plain = new PlainWindow();
                manager.RegisterWindow(plain);
                // Adding the same text twice keeps one entry. The expected output has "Mode: Fast"
                // once, drawn as the label lines "Mode:" and "Fast". It is followed by "Ready" and
                // then the "Press B for menu" label.
                manager.AddAlwaysVisibleLabel("Mode: Fast");
                manager.AddAlwaysVisibleLabel("Mode: Fast");
                manager.AddAlwaysVisibleLabel("Ready");
                Assert.Equal("label \"Mode:\"\nlabel \"Fast\"\nlabel \"Ready\"\nlabel \"Press B for menu\"\n", PlayerLoop.RunFrame(1f));

                // A 400-wide window placed far off to the left and below is pulled back. x becomes
                // -350, so its right edge ends at 50.
                plain.SetWindowRect(new Rect(-1000, 2000, 400, 300));
                manager.EnsureWindowsAreOnScreen();
                Assert.Equal("(-350, 1030, 400, 300)", plain.GetWindowRect().ToString());

                // Removing a label drops it from the next frame.
                manager.RemoveAlwaysVisibleLabel("Ready");
                Assert.DoesNotContain("Ready", PlayerLoop.RunFrame(1f));
                // Hiding the corner labels leaves nothing drawn, since no window is shown.
                manager.SetShowAlwaysVisibleLabels(false);
                Assert.Equal("", PlayerLoop.RunFrame(1f));
            }
        }

        /// <summary>
        /// Each row starts from the rectangle (100, 100, 300, 200), presses near an edge, and
        /// drags. Row 1 presses at x=104 on the left edge and drags to 54: x moves by -50 to 50 and
        /// the width grows to 350. Row 2 drags the top edge from 96 to 196, but the height stops at
        /// 150 and y at 150, keeping the bottom at 300. Row 3 drags the bottom-right corner to
        /// (1400, 1000), and the size stops at 800x600.
        /// </summary>
        [Theory]
        [InlineData(104, 200, 54, 200, "(50, 100, 350, 200)")]
        [InlineData(200, 96, 200, 196, "(100, 150, 300, 150)")]
        [InlineData(396, 296, 1400, 1000, "(100, 100, 800, 600)")]
        public void Resize_KeepsTheOppositeEdgeAndTheSizeLimits(float pressX, float pressY, float moveX, float moveY, string rect)
        {
            using (new ConsoleCapture())
            {
                var manager = new GameObject("ui").AddComponent<UIManager>();
                var viewer = new TextViewerWindow();
                manager.RegisterWindow(viewer);
                PlayerLoop.RunFrame(1f);
                viewer.SetWindowRect(new Rect(100, 100, 300, 200));
                manager.ShowWindow("TextViewerWindow");
                PlayerLoop.RunFrame(1f);

                // Press, move and release each take their own frame, so the resize begins, updates
                // and ends in order.
                PlayerLoop.MouseDown(pressX, pressY);
                PlayerLoop.RunFrame(1f);
                PlayerLoop.MoveMouse(moveX, moveY);
                PlayerLoop.RunFrame(1f);
                PlayerLoop.MouseUp(moveX, moveY);
                PlayerLoop.RunFrame(1f);
                Assert.Equal(rect, viewer.GetWindowRect().ToString());
            }
        }

        [Fact]
        public void UIStyles_FollowTheThemeAndRecolorCopies()
        {
            // The styles are read before ApplyStyles is called, and they already show this theme's
            // font size and text color. Header is 4 larger than the base size of 20.
            var theme = new UITheme { FontSize = 20, TextColor = new Color(0.2f, 0.4f, 0.6f) };
            try
            {
                Assert.Equal(24, UIStyles.Header.fontSize);
                Assert.Equal(20, UIStyles.Button.fontSize);
                Assert.Equal(theme.TextColor, UIStyles.Description.normal.textColor);
                // ApplyStyles pushes the font size into the global GUI.skin label style.
                theme.ApplyStyles();
                Assert.Equal(20, GUI.skin.label.fontSize);

                GUIStyle button = UIStyles.Button;
                // The success style is a copy with a green hover color and bold text. The source
                // button keeps the theme's text color.
                GUIStyle success = UIStyles.CreateSuccessStyle(button);
                Assert.Equal(Color.green, success.hover.textColor);
                Assert.Equal(FontStyle.Bold, success.fontStyle);
                Assert.Equal(theme.TextColor, button.normal.textColor);
                // The error style recolors normal text to red and keeps the button's hover color.
                GUIStyle error = UIStyles.CreateErrorStyle(button);
                Assert.Equal(Color.red, error.normal.textColor);
                Assert.Equal(button.hover.textColor, error.hover.textColor);
                Assert.Equal(Color.yellow, UIStyles.CreateWarningStyle(button).normal.textColor);
                Assert.Equal(Color.gray, UIStyles.Disabled(UIStyles.Header).normal.textColor);

                // References taken before Cleanup show that it clears the window's onNormal
                // background but leaves the toggle's normal background in place.
                GUIStyle window = UIStyles.Window;
                GUIStyle toggle = UIStyles.Toggle;
                UIStyles.Cleanup();
                Assert.True(window.onNormal.background == null);
                Assert.False(toggle.normal.background == null);
            }
            finally
            {
                // Applying a default theme resets the shared styles and GUI.skin that this test
                // changed.
                new UITheme().ApplyStyles();
            }
        }
    }
}
