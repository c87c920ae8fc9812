/*
 * Runs the overlay menu as one persistent MonoBehaviour whose live copy is exposed through
 * Instance. Callers register windows and ask for them to be shown, but both requests are only
 * queued; OnGUI applies them, registrations first and then show requests, before drawing. Windows
 * are drawn in the order of the visible list, so the last entry ends up on top. Visibility flips
 * through ToggleVisibility, which both the Update and OnGUI key checks call and which a shared
 * timestamp debounces. Status labels are drawn every pass even while the menu is hidden, and
 * window positions are clamped whenever the screen size changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BepInEx.Logging;
using galdafen.UI.Components;
using galdafen.UI.Windows;

namespace galdafen.UI.Core
{
    /// <summary>
    /// Central manager for the UI system
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        // Singleton instance
        private static UIManager _instance;
        /// <summary>
        /// Assigned by the first component to run Awake and cleared in OnDestroy, so it is null
        /// before startup and after teardown.
        /// </summary>
        public static UIManager Instance => _instance;

        // Logger - can be set from outside
        public static ManualLogSource Logger { get; set; }

        // Logging control using PluginBase's settings
        private LoggingLevel LoggingLevel => PluginBase._Instance?.CurrentLoggingLevel ?? LoggingLevel.Minimal;

        // Enhanced conditional logging methods that respect global logging level
        private void LogMessage(string message, LoggingLevel level = LoggingLevel.Normal)
        {
            // Filter out specific common log patterns
            if (message.Contains("B key press") || message.Contains("toggle") || message.Contains("Toggle") ||
                message.Contains("visibility") || message.Contains("cooldown") || message.Contains("window") ||
                message.Contains("Window"))
            {
                // These are especially verbose and should only appear in verbose mode
                if (level < LoggingLevel.Verbose) return;
            }

            // Check if this message should be logged based on global settings
            if (level > this.LoggingLevel) return;

            // Two filters run before this call. A message containing any listed word is dropped
            // unless it was logged at Verbose level or above, and any message whose level is above
            // the current global setting is dropped too. For example, "UI hidden, 2 windows are
            // now invisible" at Verbose passes only while the global level is at least Verbose.
            // With no plugin instance, the level falls back to Minimal.
            Logger?.LogInfo(message);
        }

        /// <summary>
        /// Unlike LogMessage, this has no word filter and defaults to Minimal, so warnings pass
        /// under the default setting.
        /// </summary>
        private void LogWarning(string message, LoggingLevel level = LoggingLevel.Minimal)
        {
            // Check if this message should be logged based on global settings
            if (level > this.LoggingLevel) return;

            Logger?.LogWarning(message);
        }

        /// <summary>
        /// Same level check as LogWarning, applied to errors.
        /// </summary>
        private void LogError(string message, LoggingLevel level = LoggingLevel.Minimal)
        {
            // Check if this message should be logged based on global settings
            if (level > this.LoggingLevel) return;

            Logger?.LogError(message);
        }

        // Theme
        private UITheme _theme;
        /// <summary>
        /// Created in Awake; stays null if that construction threw, and OnGUI then skips
        /// ApplyStyles.
        /// </summary>
        public UITheme Theme => _theme;

        // Components
        private UIInputHandler _inputHandler;

        // Windows
        private Dictionary<string, UIWindow> _windows = new Dictionary<string, UIWindow>();
        /// <summary>
        /// Holds windows passed to RegisterWindow until the next OnGUI pass initializes them and
        /// adds them to _windows.
        /// </summary>
        private Queue<UIWindow> _pendingWindowRegistrations = new Queue<UIWindow>();
        /// <summary>
        /// Holds ids from ShowWindow and RecreateWindowIfNeeded until OnGUI drains them; an id only
        /// counts as visible once it is moved into _visibleWindows.
        /// </summary>
        private Queue<string> _pendingWindowShowRequests = new Queue<string>();
        /// <summary>
        /// The order here is the draw and update order; BringToFront moves an entry to the end so
        /// it is drawn last.
        /// </summary>
        private List<UIWindow> _visibleWindows = new List<UIWindow>();

        // Direct references to important windows to avoid lookup issues
        private SearchWindow _searchWindow;
        /// <summary>
        /// These fields, together with _searchWindow, are assigned only by StoreWindowReference and
        /// RecreateWindowIfNeeded and are never cleared. RecreateWindowIfNeeded therefore builds a
        /// window only for a type that was never passed to RegisterWindow.
        /// </summary>
        private TextViewerWindow _textViewerWindow;
        private MainWindow _mainWindow;
        private CommandConsoleWindow _commandConsoleWindow;
        private SettingsWindow _settingsWindow;

        // Settings
        private KeyCode _toggleKey = KeyCode.B;
        /// <summary>
        /// Read fresh on every key check in both Update and OnGUI, so a new key takes effect on the
        /// next frame.
        /// </summary>
        public KeyCode ToggleKey
        {
            get => _toggleKey;
            set => _toggleKey = value;
        }

        /// <summary>
        /// Starts true, so windows shown before the first toggle are drawn immediately; the first
        /// toggle press hides the menu.
        /// </summary>
        private bool _isVisible = true;
        public bool IsVisible => _isVisible;

        /// <summary>
        /// Set on the first OnGUI pass, not in Awake, so it stays false until IMGUI has run at
        /// least once.
        /// </summary>
        private bool _isInitialized = false;
        public bool IsInitialized => _isInitialized;

        // Always visible components
        private List<string> _alwaysVisibleLabels = new List<string>();
        /// <summary>
        /// Controls only the corner labels and hint; these are drawn before the _isVisible check in
        /// OnGUI, so they stay up while the menu is hidden.
        /// </summary>
        private bool _showAlwaysVisibleLabels = true; // Enable by default for console-like experience

        // Texture tracking - simplified
        private Dictionary<string, Texture2D> _colorTextures;

        // Track screen size changes
        private int _lastScreenWidth = Screen.width;
        /// <summary>
        /// Captured when the component is constructed and compared on every OnGUI pass; a mismatch
        /// triggers EnsureWindowsAreOnScreen once and then updates the snapshot.
        /// </summary>
        private int _lastScreenHeight = Screen.height;

        // Debouncing
        private float _lastToggleTime = 0f;
        /// <summary>
        /// Measured in Time.time seconds. _lastToggleTime is written only by ToggleVisibility, when
        /// a toggle is accepted.
        /// </summary>
        private float _toggleCooldown = 0.5f;
        /// <summary>
        /// Raised only around the synchronous ToggleVisibility call, and reset in each catch, so an
        /// exception cannot leave key handling locked.
        /// </summary>
        private bool _isProcessingKeyPress = false;

        // Prevent recursive calls
        private bool _isTogglingVisibility = false;

        // Track visible windows by ID for fallback
        private HashSet<string> _visibleWindowIds = new HashSet<string>();

        /// <summary>
        /// Awake is called when the script instance is being loaded
        /// </summary>
        void Awake()
        {
            // Ensure singleton
            if (_instance != null && _instance != this)
            {
                // A second copy removes its whole GameObject, including anything added to it, and
                // skips setup so the first instance stays the only one.
                Destroy(gameObject);
                return;
            }

            _instance = this;
            // Keeps the manager, its windows and its input handler alive across scene loads.
            DontDestroyOnLoad(gameObject);

            try
            {
                // Initialize core components
                _theme = new UITheme();
                // Added to the same GameObject, so it is destroyed together with the manager.
                _inputHandler = gameObject.AddComponent<UIInputHandler>();

                Logger?.LogInfo("UIManager initialized in Awake");
            }
            catch (Exception ex)
            {
                Logger?.LogError("Error initializing UIManager in Awake: " + ex.Message);
                Logger?.LogError("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Update is called once per frame
        /// </summary>
        void Update()
        {
            try
            {
                // Handle toggle key directly in Update for better responsiveness
                if (Input.GetKeyDown(ToggleKey) && !_isProcessingKeyPress)
                {
                    // Check cooldown
                    if (Time.time - _lastToggleTime > _toggleCooldown)
                    {
                        // The same physical press can reach both Update and OnGUI in one frame.
                        // Whichever runs first toggles and sets _lastToggleTime; the other then
                        // sees a zero time gap, which fails the cooldown test, so the menu flips
                        // only once.
                        _isProcessingKeyPress = true;
                        Logger?.LogInfo($"Toggle key {ToggleKey} pressed directly in UIManager.Update (Time: {Time.time})");
                        ToggleVisibility();
                        _isProcessingKeyPress = false;
                    }
                    else
                    {
                        Logger?.LogInfo($"Ignoring toggle key press due to cooldown (Time: {Time.time}, Last: {_lastToggleTime})");
                    }
                }

                // Update visible windows
                if (_isVisible && _visibleWindows.Count > 0)
                {
                    // Use a for loop instead of foreach to avoid collection modified errors
                    for (int i = 0; i < _visibleWindows.Count; i++)
                    {
                        try
                        {
                            if (_visibleWindows[i] != null)
                            {
                                // Count is re-read on every pass, so a window that changes
                                // _visibleWindows inside its own Update does not break iteration
                                // the way a foreach would.
                                _visibleWindows[i].Update();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Each window is isolated in its own try, so one failing window
                            // neither stops the others nor reaches the outer catch.
                            Logger?.LogError($"Error updating window {_visibleWindows[i]?.Id ?? "unknown"}: {ex.Message}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger?.LogError($"Error in UIManager.Update: {ex.Message}");
                Logger?.LogError("Stack Trace: " + ex.StackTrace);

                // Reset protection flags in case of error
                _isProcessingKeyPress = false;
            }
        }

        /// <summary>
        /// OnGUI is called for rendering and handling GUI events
        /// </summary>
        void OnGUI()
        {
            try
            {
                // Handle toggle key directly in OnGUI for better responsiveness
                Event e = Event.current;
                // IMGUI can deliver the key here even when Update's Input check is missed, and the
                // same cooldown applies to both paths.
                if (e != null && e.type == EventType.KeyDown && e.keyCode == ToggleKey && !_isProcessingKeyPress)
                {
                    // Check cooldown
                    if (Time.time - _lastToggleTime > _toggleCooldown)
                    {
                        _isProcessingKeyPress = true;
                        Logger?.LogInfo($"Toggle key {ToggleKey} pressed in OnGUI event (Time: {Time.time})");
                        ToggleVisibility();
                        e.Use();
                        _isProcessingKeyPress = false;
                    }
                    else
                    {
                        Logger?.LogInfo($"Ignoring toggle key press due to cooldown (Time: {Time.time}, Last: {_lastToggleTime})");
                        // The press is consumed even when it is ignored, so later GUI code in this
                        // pass does not receive it.
                        e.Use(); // Still consume the event to prevent other systems from handling it
                    }
                }

                // Process any pending window registrations
                ProcessPendingWindowRegistrations();
                // Registrations run first so that a window queued by RegisterWindow and a show
                // request queued alongside it (as RecreateWindowIfNeeded does) are handled in the
                // right order: the window is already in _windows when its id is dequeued.
                ProcessPendingWindowShowRequests();

                // Check for screen size changes
                if (_lastScreenWidth != Screen.width || _lastScreenHeight != Screen.height)
                {
                    // The snapshot is updated before repositioning, so a resize is handled once
                    // rather than on every following pass.
                    _lastScreenWidth = Screen.width;
                    _lastScreenHeight = Screen.height;

                    // Reposition windows when screen size changes
                    EnsureWindowsAreOnScreen();
                    Logger?.LogInfo($"Screen size changed to {Screen.width}x{Screen.height}, repositioning windows");
                }

                // Initialize GUI if needed
                if (!_isInitialized)
                {
                    // Nothing else is set up here; the flag only marks that OnGUI has run.
                    _isInitialized = true;
                    Logger?.LogInfo("UIManager initialized in OnGUI");
                }

                // Always draw these regardless of visibility
                if (_showAlwaysVisibleLabels)
                {
                    // Drawn before the visibility return, so the labels sit beneath any windows
                    // drawn later in the same pass.
                    DrawAlwaysVisibleLabels();
                }

                // Only draw windows if UI is visible
                if (!_isVisible) return;

                // Apply theme
                if (_theme != null)
                {
                    // Styles are reapplied on every OnGUI pass just before the windows draw.
                    _theme.ApplyStyles();
                }

                // Reached only while _isVisible is true; pending queues and resize handling above
                // still run while the menu is hidden.
                DrawWindows();
            }
            catch (Exception ex)
            {
                Logger?.LogError($"Error in UIManager.OnGUI: {ex.Message}");
                Logger?.LogError("Stack Trace: " + ex.StackTrace);

                // Reset protection flags in case of error
                _isProcessingKeyPress = false;
            }
        }

        /// <summary>
        /// OnDestroy is called when the attached GameObject is destroyed
        /// </summary>
        void OnDestroy()
        {
            // A copy that Awake removed as a duplicate set nothing up, so it leaves the live
            // manager's reference and the shared checkbox textures alone.
            if (_instance != this)
                return;

            try
            {
                // Textures are released first, then every registered window is disposed, and only
                // then are the collections cleared, so Dispose still sees a populated manager.
                Logger?.LogInfo("UIManager OnDestroy called");

                // Clean up textures
                DisposeTextures();

                // Clean up windows
                foreach (var window in _windows.Values)
                {
                    if (window != null)
                    {
                        try
                        {
                            window.Dispose();
                        }
                        catch (Exception ex)
                        {
                            Logger?.LogError($"Error disposing window {window.Id}: {ex.Message}");
                        }
                    }
                }

                // Clearing the static reference lets a later UIManager pass the singleton check in
                // Awake.
                _instance = null;
                _windows.Clear();
                _visibleWindows.Clear();
                _pendingWindowRegistrations.Clear();
                _pendingWindowShowRequests.Clear();
                _alwaysVisibleLabels.Clear();
                _visibleWindowIds.Clear();

                Logger?.LogInfo("UIManager destroyed");
            }
            catch (Exception ex)
            {
                Logger?.LogError($"Error in UIManager.OnDestroy: {ex.Message}");
                Logger?.LogError("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Dispose all textures to prevent memory leaks
        /// </summary>
        private void DisposeTextures()
        {
            try
            {
                // Clear texture dictionary
                if (_colorTextures != null)
                {
                    foreach (var texture in _colorTextures.Values)
                    {
                        if (texture != null)
                        {
                            // Destroy is needed here because Texture2D objects are engine
                            // resources that are not freed just by dropping the dictionary entry.
                            Destroy(texture);
                        }
                    }
                    _colorTextures.Clear();
                }

                // Dispose checkbox textures
                DisposeCheckboxTextures();

                Logger?.LogInfo("UIManager textures disposed");
            }
            catch (Exception ex)
            {
                Logger?.LogError($"Error disposing textures: {ex.Message}");
                Logger?.LogError("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Dispose checkbox textures
        /// </summary>
        private void DisposeCheckboxTextures()
        {
            // Runs in its own try, so a failure in UIToggle is logged without stopping
            // DisposeTextures from logging its own completion.
            try
            {
                // Call the static method in UIToggle to dispose its textures
                UIToggle.DisposeCheckboxTextures();
                Logger?.LogInfo("UIToggle checkbox textures disposed");
            }
            catch (Exception ex)
            {
                Logger?.LogError($"Error disposing checkbox textures: {ex.Message}");
                Logger?.LogError("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Process pending window registrations
        /// </summary>
        private void ProcessPendingWindowRegistrations()
        {
            if (_pendingWindowRegistrations.Count == 0)
                return;

            try
            {
                // The count is taken before dequeuing, so a window that calls RegisterWindow
                // during its own Initialize is queued for the next pass rather than handled in
                // this loop.
                int count = _pendingWindowRegistrations.Count;
                for (int i = 0; i < count; i++)
                {
                    var window = _pendingWindowRegistrations.Dequeue();
                    if (window == null)
                        continue;

                    // RegisterWindow checks only _windows, not the queue, so the same id can be
                    // queued twice; the second copy is dropped here once the first has been added.
                    if (_windows.ContainsKey(window.Id))
                    {
                        Logger?.LogWarning($"Window with ID '{window.Id}' is already registered");
                        continue;
                    }

                    try
                    {
                        // Initialize runs before Add, so a window whose Initialize throws is never
                        // added to _windows and can be registered again later.
                        window.Initialize(this);
                        _windows.Add(window.Id, window);

                        // Store direct references to important windows
                        StoreWindowReference(window);

                        Logger?.LogInfo($"Window '{window.Id}' registered and initialized");
                    }
                    catch (Exception ex)
                    {
                        Logger?.LogError($"Error initializing window '{window.Id}': {ex.Message}");
                        Logger?.LogError("Stack Trace: " + ex.StackTrace);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger?.LogError($"Error processing pending window registrations: {ex.Message}");
                Logger?.LogError("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Process pending window show requests
        /// </summary>
        private void ProcessPendingWindowShowRequests()
        {
            // Unlike the registration loop, this drains the queue completely, including ids
            // enqueued while it runs.
            while (_pendingWindowShowRequests.Count > 0)
            {
                string windowId = _pendingWindowShowRequests.Dequeue();
                try
                {
                    if (!_windows.ContainsKey(windowId))
                    {
                        Logger?.LogWarning($"Window with ID '{windowId}' is not registered");
                        // An id that is missing from _windows is dropped from the queue here;
                        // RecreateWindowIfNeeded may queue it again along with a new registration.
                        RecreateWindowIfNeeded(windowId);
                        continue;
                    }

                    var window = _windows[windowId];
                    if (!_visibleWindows.Contains(window))
                    {
                        // The window is added to the list before Show, and the id set is rebuilt
                        // from the list, so both agree before BringToFront runs.
                        _visibleWindows.Add(window);
                        window.Show();
                        UpdateVisibleWindowIds();

                        // Bring window to front
                        BringToFront(window);

                        Logger?.LogInfo($"Window '{windowId}' shown");
                    }
                }
                catch (Exception ex)
                {
                    Logger?.LogError($"Error showing window '{windowId}': {ex.Message}");
                    Logger?.LogError("Stack Trace: " + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Register a window with the UI manager
        /// </summary>
        public void RegisterWindow(UIWindow window)
        {
            // A null window is rejected before window.Id is read.
            if (window == null)
            {
                Logger?.LogError("Cannot register null window");
                return;
            }

            // This only checks registered windows; duplicates still waiting in the queue are
            // caught in ProcessPendingWindowRegistrations.
            if (_windows.ContainsKey(window.Id))
            {
                Logger?.LogWarning($"Window with ID '{window.Id}' is already registered");
                return;
            }

            // Queue for registration during OnGUI to ensure proper initialization
            // Also immediately store a direct reference to important windows
            // so they can be found even if initialization fails
            StoreWindowReference(window);

            // Until the next OnGUI pass, the window is absent from _windows, so ShowWindow,
            // GetWindow and ToggleWindow do not find it yet.
            _pendingWindowRegistrations.Enqueue(window);
            Logger?.LogInfo($"Window '{window.Id}' queued for registration");
        }

        /// <summary>
        /// Store a direct reference to important windows
        /// </summary>
        private void StoreWindowReference(UIWindow window)
        {
            // Matching is by runtime type, so the most recently registered window of each type
            // replaces the stored reference.
            if (window is SearchWindow searchWindow)
            {
                _searchWindow = searchWindow;
            }
            else if (window is TextViewerWindow textViewerWindow)
            {
                _textViewerWindow = textViewerWindow;
            }
            else if (window is MainWindow mainWindow)
            {
                _mainWindow = mainWindow;
            }
            else if (window is CommandConsoleWindow commandConsoleWindow)
            {
                _commandConsoleWindow = commandConsoleWindow;
            }
            else if (window is SettingsWindow settingsWindow)
            {
                _settingsWindow = settingsWindow;
            }
        }

        /// <summary>
        /// Unregister a window from the UI manager
        /// </summary>
        public void UnregisterWindow(string windowId)
        {
            try
            {
                // An id absent from _windows is logged and ignored, including one that is still
                // waiting in the registration queue.
                if (!_windows.ContainsKey(windowId))
                {
                    Logger?.LogWarning($"Window with ID '{windowId}' is not registered");
                    return;
                }

                // Only unregister non-essential windows
                if (windowId == "MainWindow" || windowId == "SearchWindow" ||
                    windowId == "TextViewerWindow" || windowId == "CommandConsoleWindow" ||
                    windowId == "SettingsWindow")
                {
                    // The protected set is matched by id string, not by window type; these ids are
                    // only hidden and stay registered.
                    Logger?.LogWarning($"Prevented unregistering essential window '{windowId}'. Use HideWindow instead.");
                    HideWindow(windowId);
                    return;
                }

                var window = _windows[windowId];
                // Hide is called only when the window is in the visible list; a window that was
                // never shown is removed without a Hide call.
                if (_visibleWindows.Contains(window))
                {
                    _visibleWindows.Remove(window);
                    window.Hide();
                }

                // The window is removed without Dispose being called; OnDestroy disposes only what
                // is still in _windows.
                _windows.Remove(windowId);
                UpdateVisibleWindowIds();
                Logger?.LogInfo($"Window '{windowId}' unregistered");
            }
            catch (Exception ex)
            {
                Logger?.LogError($"Error unregistering window '{windowId}': {ex.Message}");
                Logger?.LogError("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Show a window by ID
        /// </summary>
        public void ShowWindow(string windowId)
        {
            try
            {
                // Queue the request to be processed during OnGUI
                if (_windows.ContainsKey(windowId) && !_pendingWindowShowRequests.Contains(windowId))
                {
                    // Queue.Contains stops the same id from being queued twice before the next
                    // OnGUI pass. An already visible window is still queued, but processing skips
                    // it.
                    _pendingWindowShowRequests.Enqueue(windowId);
                    Logger?.LogInfo($"Window '{windowId}' queued to be shown");

                    // Add directly to visible window IDs as fallback
                    _visibleWindowIds.Add(windowId);
                    // The id enters the fallback set before the window is actually shown; the next
                    // UpdateVisibleWindowIds call rebuilds the set from _visibleWindows and drops
                    // any id not yet moved there.
                    Logger?.LogInfo($"Added '{windowId}' to visible window IDs for fallback");
                }
                else if (!_windows.ContainsKey(windowId))
                {
                    Logger?.LogWarning($"Cannot show window '{windowId}': Window not found");
                    // An unregistered id is not queued here; recreation, if it happens, queues
                    // both the registration and the show request.
                    RecreateWindowIfNeeded(windowId);
                }
            }
            catch (Exception ex)
            {
                Logger?.LogError($"Error in ShowWindow for '{windowId}': {ex.Message}");
                Logger?.LogError("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Recreate a window if it's missing
        /// </summary>
        private void RecreateWindowIfNeeded(string windowId)
        {
            try
            {
                // Check if we need to recreate the window
                if (windowId == "SearchWindow")
                {
                    // Each branch builds a window only when its stored reference is null,
                    // registers it, and then queues a show for the same id.
                    if (_searchWindow == null)
                    {
                        Logger?.LogInfo("Recreating SearchWindow");
                        _searchWindow = new SearchWindow();
                        RegisterWindow(_searchWindow);
                        // This show request is consumed on a later OnGUI pass after the
                        // registration above is processed, as long as nothing dequeues it first.
                        _pendingWindowShowRequests.Enqueue(windowId);
                    }
                }
                else if (windowId == "TextViewerWindow")
                {
                    if (_textViewerWindow == null)
                    {
                        Logger?.LogInfo("Recreating TextViewerWindow");
                        _textViewerWindow = new TextViewerWindow();
                        RegisterWindow(_textViewerWindow);
                        _pendingWindowShowRequests.Enqueue(windowId);
                    }
                }
                else if (windowId == "CommandConsoleWindow")
                {
                    if (_commandConsoleWindow == null)
                    {
                        Logger?.LogInfo("Recreating CommandConsoleWindow");
                        _commandConsoleWindow = new CommandConsoleWindow();
                        RegisterWindow(_commandConsoleWindow);
                        _pendingWindowShowRequests.Enqueue(windowId);
                    }
                }
                else if (windowId == "SettingsWindow")
                {
                    if (_settingsWindow == null)
                    {
                        Logger?.LogInfo("Recreating SettingsWindow");
                        _settingsWindow = new SettingsWindow();
                        RegisterWindow(_settingsWindow);
                        _pendingWindowShowRequests.Enqueue(windowId);
                    }
                }
                else
                {
                    // MainWindow and any custom id fall through to here and are never recreated.
                    Logger?.LogWarning($"Unknown window type '{windowId}', cannot recreate");
                }
            }
            catch (Exception ex)
            {
                Logger?.LogError($"Error recreating window '{windowId}': {ex.Message}");
                Logger?.LogError("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Ensure all windows are at least partially on screen
        /// </summary>
        public void EnsureWindowsAreOnScreen()
        {
            foreach (var window in _windows.Values)
            {
                if (window != null)
                {
                    // Clamping keeps at least 50 px of the window inside the screen. For example,
                    // on a 1920x1080 screen, a 400-wide window at x = -500 moves to x = -350, and
                    // one at y = 1070 moves to y = 1030; the top edge is never allowed above 0.
                    Rect windowRect = window.GetWindowRect();

                    // Make sure window is at least partially visible on screen
                    windowRect.x = Mathf.Clamp(windowRect.x, -windowRect.width + 50, Screen.width - 50);
                    windowRect.y = Mathf.Clamp(windowRect.y, 0, Screen.height - 50);

                    // Every registered window is written back, including hidden ones, so a window
                    // shown later is already on screen.
                    window.SetWindowRect(windowRect);
                }
            }
        }

        /// <summary>
        /// Hide a window by ID
        /// </summary>
        public void HideWindow(string windowId)
        {
            try
            {
                if (!_windows.ContainsKey(windowId))
                {
                    Logger?.LogWarning($"Cannot hide window '{windowId}': Window not found");
                    return;
                }

                var window = _windows[windowId];
                // Hide is called even if the window was not in the visible list, and the Remove
                // calls below do nothing for an absent entry.
                window.Hide();
                _visibleWindows.Remove(window);
                _visibleWindowIds.Remove(windowId);
                Logger?.LogInfo($"Window '{windowId}' hidden");
            }
            catch (Exception ex)
            {
                Logger?.LogError($"Error hiding window '{windowId}': {ex.Message}");
                Logger?.LogError("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Toggle a window by ID
        /// </summary>
        public void ToggleWindow(string windowId)
        {
            try
            {
                if (!_windows.ContainsKey(windowId))
                {
                    Logger?.LogWarning($"Window with ID '{windowId}' is not registered");
                    return;
                }

                var window = _windows[windowId];
                // The decision uses list membership, not window.IsVisible, so a show still waiting
                // in the queue counts as hidden and toggling again only hits ShowWindow's
                // duplicate check.
                if (_visibleWindows.Contains(window))
                {
                    HideWindow(windowId);
                }
                else
                {
                    ShowWindow(windowId);
                }
            }
            catch (Exception ex)
            {
                Logger?.LogError($"Error toggling window '{windowId}': {ex.Message}");
                Logger?.LogError("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Bring a window to the front
        /// </summary>
        public void BringToFront(UIWindow window)
        {
            try
            {
                // A window that is not in the visible list is left alone, so this cannot add a
                // hidden window to the list.
                if (!_visibleWindows.Contains(window))
                {
                    return;
                }

                // Remove and re-add to put it at the end of the list (which renders last/on top)
                _visibleWindows.Remove(window);
                // Example: a list of [A, B, C] with A brought to the front becomes [B, C, A], and
                // A is drawn last, on top.
                _visibleWindows.Add(window);
            }
            catch (Exception ex)
            {
                Logger?.LogError($"Error bringing window '{window?.Id}' to front: {ex.Message}");
                Logger?.LogError("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Get a window by ID
        /// </summary>
        public UIWindow GetWindow(string windowId)
        {
            // Only registered windows are found; a window still waiting in the registration queue
            // returns null with a warning.
            if (_windows.TryGetValue(windowId, out var window))
            {
                return window;
            }

            Logger?.LogWarning($"Window '{windowId}' not found in GetWindow");
            return null;
        }

        /// <summary>
        /// Check if a window is visible
        /// </summary>
        public bool IsWindowVisible(string windowId)
        {
            // This reports list membership, so a window whose show request is still queued returns
            // false.
            if (_windows.TryGetValue(windowId, out var window))
            {
                return _visibleWindows.Contains(window);
            }

            return false;
        }

        /// <summary>
        /// Draw all visible windows
        /// </summary>
        private void DrawWindows()
        {
            // Index iteration tolerates windows that change the list while drawing; the list order
            // gives the stacking order.
            for (int i = 0; i < _visibleWindows.Count; i++)
            {
                if (_visibleWindows[i] != null)
                {
                    _visibleWindows[i].Draw();
                }
            }
        }

        /// <summary>
        /// Draw labels that are always visible regardless of the main menu state
        /// </summary>
        private void DrawAlwaysVisibleLabels()
        {
            // Enhanced styling for better readability in the upper right corner
            GUIStyle labelStyle = new GUIStyle(GUI.skin.label);
            // The styles are rebuilt on every OnGUI pass, since IMGUI may call OnGUI several times
            // per frame.
            labelStyle.fontSize = 11; // Smaller font for a console-like appearance
            labelStyle.normal.textColor = new Color(1f, 1f, 1f, 0.50f); // Semi-transparent white
            labelStyle.alignment = TextAnchor.UpperRight;
            labelStyle.margin = new RectOffset(0, 0, 0, 0); // No margin
            labelStyle.padding = new RectOffset(2, 2, 1, 1); // Minimal padding
            labelStyle.wordWrap = true;

            // More compact size for the upper right corner
            float panelWidth = 250f; // Narrower panel for the corner
            float labelHeight = 16f; // Smaller label height
            float spacing = 1f; // Minimal spacing between items
            float panelPadding = 5f; // Smaller padding for the panel

            // Position in the upper right corner
            // Calculate total height needed - add one extra row for a hint
            float panelHeight = (_alwaysVisibleLabels.Count + 1) * (labelHeight + spacing);

            // Make sure panel is not offscreen
            if (Screen.width <= 0 || Screen.height <= 0)
            {
                // This runs before BeginArea, so returning here leaves no unmatched layout group.
                Logger?.LogWarning("Invalid screen dimensions detected in DrawAlwaysVisibleLabels");
                return;
            }

            // Position in the upper right corner
            float x = Mathf.Max(0, Screen.width - panelWidth - 5f); // 5px from right edge
            // Example: with a screen 1920 wide, x = 1920 - 250 - 5 = 1665; Max keeps x at 0 on
            // screens narrower than 255 px.
            float y = panelPadding; // Directly at the top

            // The height reserves one 17 px row (16 + 1) per label plus one for the hint, so three
            // labels give (3 + 1) * 17 = 68 px.
            GUILayout.BeginArea(new Rect(x, y, panelWidth, panelHeight));
            GUILayout.BeginVertical();

            // Always draw all labels first
            if (_alwaysVisibleLabels.Count > 0)
            {
                foreach (string label in _alwaysVisibleLabels)
                {
                    // Check if this is a dual-label (contains a colon)
                    if (label.Contains(":"))
                    {
                        // Splitting at the first colon only keeps later colons in the value.
                        // "Mode: Fast" draws a bold "Mode:" in a fixed 50 px column followed by a
                        // dimmer "Fast"; a label containing no text after the colon gives an empty
                        // value.
                        string[] parts = label.Split(new[] { ':' }, 2);
                        string labelPart = parts[0].Trim();
                        string valuePart = parts[1].Trim();

                        GUILayout.BeginHorizontal();

                        // Draw smaller label part
                        GUIStyle smallLabelStyle = new GUIStyle(labelStyle);
                        smallLabelStyle.fontStyle = FontStyle.Bold;
                        smallLabelStyle.normal.textColor = new Color(1f, 1f, 1f, 0.6f); // More transparent for labels
                        // The fixed width lines up all the values, but a longer key is squeezed
                        // into 50 px.
                        GUILayout.Label($"{labelPart}:", smallLabelStyle, GUILayout.Width(50));

                        // Draw more transparent value part
                        GUIStyle valueStyle = new GUIStyle(labelStyle);
                        valueStyle.alignment = TextAnchor.UpperLeft;
                        valueStyle.normal.textColor = new Color(1f, 1f, 1f, 0.4f); // More transparent for values
                        GUILayout.Label(valuePart, valueStyle);

                        GUILayout.EndHorizontal();
                    }
                    // Otherwise draw a regular label
                    else if (label.StartsWith("dorvolin"))
                    {
                        // Special styling for plugin name (make it very transparent)
                        GUIStyle titleStyle = new GUIStyle(labelStyle);
                        // Labels that begin with "dorvolin" and have no colon get a smaller,
                        // fainter style; any label with a colon takes the key-value branch first.
                        titleStyle.fontSize = 10;
                        titleStyle.normal.textColor = new Color(0.8f, 0.8f, 0.8f, 0.3f);
                        GUILayout.Label(label, titleStyle);
                    }
                    else
                    {
                        GUILayout.Label(label, labelStyle);
                    }

                    // The spacing is added after every label, which matches the per-row allowance
                    // used for panelHeight.
                    GUILayout.Space(spacing);
                }
            }

            // Add the toggle hint at the bottom
            GUIStyle hintStyle = new GUIStyle(labelStyle);
            hintStyle.fontSize = 10;
            hintStyle.normal.textColor = new Color(0.8f, 0.8f, 0.8f, 0.25f);
            // The hint is drawn even when there are no labels, which is why panelHeight always
            // counts one extra row.
            GUILayout.Label("Press B for menu", hintStyle);

            GUILayout.EndVertical();
            // The area and the vertical group are closed in reverse order of opening, as GUILayout
            // requires.
            GUILayout.EndArea();
        }

        /// <summary>
        /// Create a simple colored texture for the UI
        /// </summary>
        private Texture2D CreateSolidColorTexture(Color color)
        {
            // Create a unique key for this color
            string colorKey = $"{color.r}_{color.g}_{color.b}_{color.a}";

            // Initialize the texture cache if needed
            if (_colorTextures == null)
            {
                // The cache is created lazily, so DisposeTextures has to handle a null dictionary.
                _colorTextures = new Dictionary<string, Texture2D>();
            }

            // Check if we already have this texture cached
            if (_colorTextures.TryGetValue(colorKey, out Texture2D existingTexture))
            {
                // Colors with the same float components share one texture, since the key is built
                // from all four channels.
                return existingTexture;
            }

            // Create a new texture
            Texture2D texture = new Texture2D(1, 1);
            // Apply uploads the pixel to the GPU; without it, the texture would not show the
            // color.
            texture.SetPixel(0, 0, color);
            texture.Apply();

            // Cache the texture
            _colorTextures[colorKey] = texture;

            return texture;
        }

        /// <summary>
        /// Toggle the visibility of the UI
        /// </summary>
        public void ToggleVisibility()
        {
            try
            {
                // Prevent recursive calls
                if (_isTogglingVisibility)
                {
                    // The guard flag is cleared on every exit path below, including the cooldown
                    // return and the catch.
                    Logger?.LogWarning("Recursive toggle visibility call detected and prevented");
                    return;
                }

                _isTogglingVisibility = true;

                // Debounce the toggle to prevent double-toggling
                float currentTime = Time.time;
                // Example: a toggle accepted at t = 10.0 sets _lastToggleTime; presses at 10.0 or
                // 10.4 give gaps of 0.5 or less and are ignored, while one at 10.6 is accepted.
                if (currentTime - _lastToggleTime <= _toggleCooldown)
                {
                    LogMessage($"Ignoring toggle visibility due to cooldown (Time: {Time.time}, Last: {_lastToggleTime})", LoggingLevel.Verbose);
                    _isTogglingVisibility = false;
                    return;
                }

                _lastToggleTime = currentTime;
                // Hiding only flips the flag; the visible list is kept, so the next show draws the
                // same windows in the same order.
                _isVisible = !_isVisible;

                Logger?.LogInfo($"UI visibility toggled to {_isVisible} (Time: {Time.time})");

                if (_isVisible)
                {
                    // First check if MainWindow is visible - if not, we need to show it
                    if (!IsWindowVisible("MainWindow") && _windows.ContainsKey("MainWindow"))
                    {
                        // MainWindow is only queued here; it appears on the next OnGUI pass, so
                        // the count logged below does not yet include it.
                        ShowWindow("MainWindow");
                        LogMessage("MainWindow shown due to visibility toggle", LoggingLevel.Verbose);
                    }

                    // Make sure windows are on screen
                    EnsureWindowsAreOnScreen();

                    // Check all windows visibility
                    LogMessage($"UI shown, {_visibleWindows.Count} windows are now visible", LoggingLevel.Verbose);

                    // List all visible windows
                    if (_visibleWindows.Count > 0)
                    {
                        string windowList = string.Join(", ", _visibleWindows.Select(w => w.Id));
                        LogMessage($"Visible windows: {windowList}", LoggingLevel.Verbose);
                    }
                }
                else
                {
                    LogMessage($"UI hidden, {_visibleWindows.Count} windows are now invisible", LoggingLevel.Verbose);

                    // Ensure windows are actually hidden
                    foreach (var window in _windows.Values)
                    {
                        // Nothing is hidden in this loop; it only logs windows whose own flag is
                        // still set, because OnGUI simply stops drawing them.
                        if (window.IsVisible)
                        {
                            LogMessage($"Window {window.Id} is still marked as visible while UI is hidden", LoggingLevel.Verbose);
                        }
                    }
                }

                // Consume the current event to prevent it from being processed elsewhere
                if (Event.current != null)
                {
                    // When called from OnGUI, this consumes the current event so no other IMGUI
                    // code handles the same key.
                    Event.current.Use();
                }

                // The flag is cleared only after all work is done, so a nested call from
                // ShowWindow or a window's code is rejected.
                _isTogglingVisibility = false;
            }
            catch (Exception ex)
            {
                Logger?.LogError($"Error toggling UI visibility: {ex.Message}");
                Logger?.LogError("Stack Trace: " + ex.StackTrace);
                _isTogglingVisibility = false;
            }
        }

        /// <summary>
        /// Sets the visibility of the UI
        /// </summary>
        public void SetVisibility(bool visible)
        {
            try
            {
                // Unlike ToggleVisibility, this ignores the cooldown and leaves _lastToggleTime
                // unchanged; it acts only when the state actually changes.
                if (_isVisible != visible)
                {
                    _isVisible = visible;
                    Logger?.LogInfo($"UI visibility set to {_isVisible} (Time: {Time.time})");

                    if (_isVisible)
                    {
                        // First check if MainWindow is visible - if not, we need to show it
                        if (!IsWindowVisible("MainWindow") && _windows.ContainsKey("MainWindow"))
                        {
                            ShowWindow("MainWindow");
                            Logger?.LogInfo("MainWindow shown due to visibility set");
                        }

                        // Make sure windows are on screen
                        EnsureWindowsAreOnScreen();

                        // Check all windows visibility
                        Logger?.LogInfo($"UI shown, {_visibleWindows.Count} windows are now visible");

                        // List all visible windows for debugging
                        if (_visibleWindows.Count > 0)
                        {
                            string windowList = string.Join(", ", _visibleWindows.Select(w => w.Id));
                            Logger?.LogInfo($"Visible windows: {windowList}");
                        }
                    }
                    else
                    {
                        Logger?.LogInfo($"UI hidden, {_visibleWindows.Count} windows are now invisible");
                    }

                    // Consume the current event to prevent it from being processed elsewhere
                    if (Event.current != null)
                    {
                        Event.current.Use();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger?.LogError($"Error setting UI visibility: {ex.Message}");
                Logger?.LogError("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Completely disable or enable the entire UI system
        /// </summary>
        public void ForceVisibility(bool visible)
        {
            try
            {
                // The state is applied even when unchanged, so calling this with true still
                // re-queues MainWindow if it is not visible and re-clamps positions.
                _isVisible = visible;
                Logger?.LogInfo($"UI visibility FORCED to {_isVisible} (Time: {Time.time})");

                if (_isVisible)
                {
                    // First check if MainWindow is visible - if not, we need to show it
                    if (!IsWindowVisible("MainWindow") && _windows.ContainsKey("MainWindow"))
                    {
                        ShowWindow("MainWindow");
                        Logger?.LogInfo("MainWindow shown due to forced visibility");
                    }

                    // Make sure windows are on screen
                    EnsureWindowsAreOnScreen();

                    // Check all windows visibility
                    Logger?.LogInfo($"UI forcibly shown, {_visibleWindows.Count} windows are now visible");
                }
                else
                {
                    Logger?.LogInfo($"UI forcibly hidden, {_visibleWindows.Count} windows are now invisible");

                    // Ensure windows are actually hidden
                    foreach (var window in _visibleWindows.ToList())
                    {
                        // The loop iterates over a copy, so Hide may change the list without
                        // breaking it. Clearing the list means a later show brings back only
                        // MainWindow, and _visibleWindowIds is left as it was.
                        window.Hide();
                    }

                    // Clear the visible windows list
                    _visibleWindows.Clear();
                }

                // Consume the current event to prevent it from being processed elsewhere
                if (Event.current != null)
                {
                    Event.current.Use();
                }
            }
            catch (Exception ex)
            {
                Logger?.LogError($"Error forcing UI visibility: {ex.Message}");
                Logger?.LogError("Stack Trace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Handle screen resolution changes
        /// </summary>
        public void HandleScreenResolutionChange()
        {
            // Reposition windows to stay on screen
            EnsureWindowsAreOnScreen();

            // Does the same repositioning that OnGUI performs on its own when it detects a size
            // change, without updating the stored size snapshot.
            Logger?.LogInfo($"Screen resolution changed to {Screen.width}x{Screen.height}, repositioning windows");
        }

        /// <summary>
        /// Add an always visible label
        /// </summary>
        public void AddAlwaysVisibleLabel(string label)
        {
            // Exact duplicates are ignored, so the same text is never drawn twice.
            if (!_alwaysVisibleLabels.Contains(label))
            {
                _alwaysVisibleLabels.Add(label);
            }
        }

        /// <summary>
        /// Remove an always visible label
        /// </summary>
        public void RemoveAlwaysVisibleLabel(string label)
        {
            // Matching is on the exact string; removing an absent label does nothing.
            _alwaysVisibleLabels.Remove(label);
        }

        /// <summary>
        /// Clear all always visible labels
        /// </summary>
        public void ClearAlwaysVisibleLabels()
        {
            // After clearing, the corner panel shows only the hint row.
            _alwaysVisibleLabels.Clear();
        }

        /// <summary>
        /// Set whether to show always visible labels
        /// </summary>
        public void SetShowAlwaysVisibleLabels(bool show)
        {
            // This only decides whether OnGUI draws the labels; the label list itself is kept.
            _showAlwaysVisibleLabels = show;
        }

        /// <summary>
        /// Handle key press for toggle key - called from UIInputHandler
        /// </summary>
        public void HandleToggleKeyPress()
        {
            try
            {
                // This path goes straight to ToggleVisibility, so it is bound by the same cooldown
                // and recursion guard as the Update and OnGUI key checks.
                LogMessage($"Toggle key press detected (Time: {Time.time})", LoggingLevel.Verbose);
                ToggleVisibility();

                PlayToggleSound();
            }
            catch (Exception ex)
            {
                Logger?.LogError($"Error in HandleToggleKeyPress: {ex.Message}");
                Logger?.LogError("Stack Trace: " + ex.StackTrace);

                // Attempt a safety fallback
                try
                {
                    Logger?.LogWarning("Using safety fallback for visibility toggle");
                    // The fallback flips the flag directly, skipping the cooldown and
                    // _lastToggleTime, and works from _visibleWindowIds instead of the visible
                    // list.
                    _isVisible = !_isVisible;

                    // Show previously visible windows when enabling the UI, hide all otherwise
                    foreach (var window in _windows.Values)
                    {
                        if (window != null)
                        {
                            if (_isVisible)
                            {
                                // Only windows whose ids are in the fallback set are shown;
                                // _visibleWindows is not changed, so drawing still follows the
                                // list.
                                if (_visibleWindowIds.Contains(window.Id))
                                {
                                    window.Show();
                                }
                            }
                            else
                            {
                                window.Hide();
                            }
                        }
                    }

                    Logger?.LogInfo($"Visibility toggled to {_isVisible} using fallback");
                }
                catch (Exception innerEx)
                {
                    Logger?.LogError($"Fallback toggle also failed: {innerEx.Message}");
                    Logger?.LogError("Stack Trace: " + innerEx.StackTrace);
                }
            }
        }

        /// <summary>
        /// Hook for a toggle sound effect
        /// </summary>
        private void PlayToggleSound()
        {
        }

        /// <summary>
        /// Update the visible window IDs collection
        /// </summary>
        private void UpdateVisibleWindowIds()
        {
            try
            {
                // The set is rebuilt from the list, so it matches _visibleWindows exactly and
                // drops ids that ShowWindow added ahead of time.
                _visibleWindowIds.Clear();
                foreach (var window in _visibleWindows)
                {
                    if (window != null)
                    {
                        _visibleWindowIds.Add(window.Id);
                    }
                }
                Logger?.LogInfo($"Updated visible window IDs: {string.Join(", ", _visibleWindowIds)}");
            }
            catch (Exception ex)
            {
                Logger?.LogError($"Error updating visible window IDs: {ex.Message}");
                Logger?.LogError("Stack Trace: " + ex.StackTrace);
            }
        }
    }
}
