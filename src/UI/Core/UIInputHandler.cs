/*
 * Polls the keyboard each frame to run registered single-key and modifier-combination actions. It
 * also hard-wires three shortcuts through UIManager: Ctrl+F shows and focuses the search window,
 * Ctrl+O shows the text viewer, and B toggles the overlay. Update first refreshes the set of held
 * modifier keys, then checks combinations against that set, then plain key bindings, then the
 * fixed shortcuts. The B toggle is watched in both Update and OnGUI, and the two share one
 * timestamp so a single press toggles only once. KeyCombination serves as a dictionary key, so its
 * equality treats modifiers as an unordered group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using galdafen.UI.Windows;

namespace galdafen.UI.Core
{
    public class UIInputHandler : MonoBehaviour
    {
        /// <summary>
        /// One action per key, and binding the same key again replaces the action. These fire
        /// whenever the key goes down, whatever modifiers are held.
        /// </summary>
        private Dictionary<KeyCode, Action> _keyBindings = new Dictionary<KeyCode, Action>();
        /// <summary>
        /// Keyed by KeyCombination equality, so two combinations with the same key and the same
        /// modifiers in any order share one entry.
        /// </summary>
        private Dictionary<KeyCombination, Action> _keyCombinationBindings = new Dictionary<KeyCombination, Action>();
        /// <summary>
        /// Rebuilt every frame by UpdateModifierKeys. Left and right variants are kept separate, so
        /// a combination naming LeftControl does not match when only RightControl is held.
        /// </summary>
        private HashSet<KeyCode> _currentModifiers = new HashSet<KeyCode>();
        private static readonly KeyCode[] ModifierKeys = { 
            KeyCode.LeftShift, KeyCode.RightShift,
            KeyCode.LeftControl, KeyCode.RightControl,
            KeyCode.LeftAlt, KeyCode.RightAlt
        };
        /// <summary>
        /// Minimum seconds between accepted B presses: a press at 10.0 is accepted, one at 10.3 is
        /// ignored (0.3 is not above 0.5), and one at 10.6 is accepted.
        /// </summary>
        private const float B_KEY_COOLDOWN = 0.5f;
        /// <summary>
        /// Time of the last accepted B press, shared by Update and OnGUI. Because it starts at 0, a
        /// press within the first half second of game time is ignored.
        /// </summary>
        private float _lastBKeyPressTime = 0f;

        void Update()
        {
            // Order matters: CheckKeyCombinations reads _currentModifiers, so the set must be
            // refreshed first in the same frame.
            UpdateModifierKeys();
            CheckKeyCombinations();
            // Plain bindings run after combinations, so a key bound both ways fires both actions
            // on the same press.
            CheckKeyBindings();
            
            // Ctrl+F key (show search window)
            if ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) &&
                Input.GetKeyDown(KeyCode.F))
            {
                // Each step checks for null, so a missing manager, or a window that is absent or
                // of another type, makes the shortcut do nothing.
                if (UIManager.Instance != null)
                {
                    var searchWindow = UIManager.Instance.GetWindow("SearchWindow") as SearchWindow;
                    if (searchWindow != null)
                    {
                        UIManager.Instance.ShowWindow(searchWindow.Id);
                        searchWindow.FocusSearchInput();
                    }
                }
            }
            
            // Ctrl+O key (show TextViewer window)
            if ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) &&
                Input.GetKeyDown(KeyCode.O))
            {
                if (UIManager.Instance != null)
                {
                    var textViewerWindow = UIManager.Instance.GetWindow("TextViewerWindow") as TextViewerWindow;
                    if (textViewerWindow != null)
                    {
                        UIManager.Instance.ShowWindow(textViewerWindow.Id);
                    }
                }
            }
            
            // B key toggle with a cooldown to prevent double-toggling
            if (Input.GetKeyDown(KeyCode.B))
            {
                // The comparison is strictly greater than, so a press exactly 0.5 seconds after
                // the last accepted one is still ignored.
                if (Time.time - _lastBKeyPressTime > B_KEY_COOLDOWN)
                {
                    // Time.time does not change within a frame, so once this stamp is set, OnGUI
                    // finds a difference of 0 for the same press and rejects it.
                    _lastBKeyPressTime = Time.time;
                    
                    // Only log at Verbose level to reduce noise
                    if (PluginBase._Instance?.CurrentLoggingLevel >= LoggingLevel.Verbose)
                    {
                        UIManager.Logger?.LogInfo($"B key press detected in Update method (fallback) (Time: {Time.time})");
                    }
                    if (UIManager.Instance != null)
                    {
                        UIManager.Instance.HandleToggleKeyPress();
                    }
                }
                else
                {
                    // Only log at Verbose level to reduce noise
                    if (PluginBase._Instance?.CurrentLoggingLevel >= LoggingLevel.Verbose)
                    {
                        UIManager.Logger?.LogInfo($"B key press ignored due to cooldown (Time: {Time.time}, Last: {_lastBKeyPressTime})");
                    }
                }
            }
        }

        /// <summary>
        /// Handles B from the IMGUI event stream using the same cooldown stamp as Update, so
        /// whichever path sees a press first acts on it and the other ignores it.
        /// </summary>
        void OnGUI()
        {
            Event e = Event.current;
            if (e != null && e.type == EventType.KeyDown)
            {
                // B key toggle with a cooldown to prevent double-toggling
                if (e.keyCode == KeyCode.B)
                {
                    if (Time.time - _lastBKeyPressTime > B_KEY_COOLDOWN)
                    {
                        _lastBKeyPressTime = Time.time;
                        
                        // Only log at Verbose level to reduce noise
                        if (PluginBase._Instance?.CurrentLoggingLevel >= LoggingLevel.Verbose)
                        {
                            UIManager.Logger?.LogInfo($"B key press detected via Input.GetKeyDown patch and handled (Time: {Time.time})");
                        }
                        if (UIManager.Instance != null)
                        {
                            UIManager.Instance.HandleToggleKeyPress();
                            // The event is consumed only when a toggle actually ran; if
                            // UIManager.Instance is null, the press is left for other GUI
                            // handlers.
                            e.Use(); // Mark this event as used so it doesn't trigger other handlers
                        }
                    }
                    else
                    {
                        // Only log at Verbose level to reduce noise
                        if (PluginBase._Instance?.CurrentLoggingLevel >= LoggingLevel.Verbose)
                        {
                            UIManager.Logger?.LogInfo($"B key press ignored due to cooldown (Time: {Time.time}, Last: {_lastBKeyPressTime})");
                        }
                        e.Use(); // Still mark the event as used to prevent other handlers from processing it
                    }
                }
            }
        }

        private void UpdateModifierKeys()
        {
            // Clearing before re-adding makes a modifier released since the last frame drop out of
            // the set.
            _currentModifiers.Clear();
            foreach (var modifier in ModifierKeys)
            {
                if (Input.GetKey(modifier))
                {
                    _currentModifiers.Add(modifier);
                }
            }
        }

        private void CheckKeyCombinations()
        {
            // Actions must not bind or unbind while this loop or the one in CheckKeyBindings runs,
            // because changing a Dictionary during enumeration throws InvalidOperationException.
            foreach (var binding in _keyCombinationBindings)
            {
                KeyCombination combo = binding.Key;
                bool allModifiersPressed = true;

                // This is a subset check: extra held modifiers do not block a match, so a
                // LeftControl+S combination also fires for LeftControl+LeftShift+S. A combination
                // with no modifiers matches on its key alone.
                foreach (var modifier in combo.Modifiers)
                {
                    if (!_currentModifiers.Contains(modifier))
                    {
                        allModifiersPressed = false;
                        break;
                    }
                }

                // GetKeyDown is true only in the frame the key goes down, so holding the key does
                // not repeat the action.
                if (allModifiersPressed && Input.GetKeyDown(combo.Key))
                {
                    binding.Value?.Invoke();
                }
            }
        }

        private void CheckKeyBindings()
        {
            foreach (var binding in _keyBindings)
            {
                if (Input.GetKeyDown(binding.Key))
                {
                    // A null action is stored as given and is skipped here.
                    binding.Value?.Invoke();
                }
            }
        }

        public void BindKey(KeyCode key, Action action)
        {
            _keyBindings[key] = action;
        }

        /// <summary>
        /// Unbinding a key that has no binding does nothing.
        /// </summary>
        public void UnbindKey(KeyCode key)
        {
            if (_keyBindings.ContainsKey(key))
            {
                _keyBindings.Remove(key);
            }
        }

        public void BindKeyCombination(KeyCombination combination, Action action)
        {
            _keyCombinationBindings[combination] = action;
        }

        public void UnbindKeyCombination(KeyCombination combination)
        {
            if (_keyCombinationBindings.ContainsKey(combination))
            {
                _keyCombinationBindings.Remove(combination);
            }
        }

        /// <summary>
        /// The hard-wired Ctrl+F, Ctrl+O and B shortcuts in Update are not bindings and stay
        /// active.
        /// </summary>
        public void ClearBindings()
        {
            _keyBindings.Clear();
            _keyCombinationBindings.Clear();
        }
    }

    /// <summary>
    /// Key plus modifier list, with no setters, used as a dictionary key by UIInputHandler.
    /// </summary>
    public class KeyCombination
    {
        public KeyCode Key { get; }
        public KeyCode[] Modifiers { get; }

        /// <summary>
        /// The params array lets callers write new KeyCombination(KeyCode.S, KeyCode.LeftControl);
        /// with no modifiers given, the array is empty.
        /// </summary>
        public KeyCombination(KeyCode key, params KeyCode[] modifiers)
        {
            Key = key;
            Modifiers = modifiers;
        }

        public override bool Equals(object obj)
        {
            if (obj is KeyCombination other)
            {
                // Two combinations are equal when their keys match, their modifier counts match
                // and every modifier here appears in the other. Order is ignored, so (S,
                // LeftControl, LeftShift) equals (S, LeftShift, LeftControl).
                if (Key != other.Key || Modifiers.Length != other.Modifiers.Length)
                    return false;

                foreach (var modifier in Modifiers)
                {
                    if (!Array.Exists(other.Modifiers, m => m == modifier))
                        return false;
                }

                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Starts at 17 and folds in the key, multiplying by 23 before the addition. The
            // modifiers are then added without a multiplier, so their order does not change the
            // hash, as Equals ignores it.
            int hash = 17;
            hash = hash * 23 + Key.GetHashCode();
            foreach (var modifier in Modifiers)
            {
                hash += modifier.GetHashCode();
            }
            return hash;
        }
    }
}
