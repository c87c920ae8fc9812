/*
 * Binds the add-on's user options to the host's config file under the Logging and UI sections and
 * exposes them through getters and setters. Initialize must run first; until then the getters
 * return the built-in defaults and the setters do nothing. Logging options reach LogManager only
 * through ApplyLoggingSettingsAfterInitialization or SetLogLevel. Both need LogManager to be
 * initialized already, because SetGlobalMinimumLogLevel throws otherwise.
 */
using System;
using BepInEx.Configuration;
using galdafen.Logging;
using UnityEngine;

namespace galdafen.Configuration
{
    /// <summary>
    /// Manages configuration settings for the mod
    /// </summary>
    public static class ConfigManager
    {
        private static ConfigFile _configFile;

        // Configuration entries
        private static ConfigEntry<LogLevel> _logLevel;
        private static ConfigEntry<bool> _enableConsoleLogging;
        private static ConfigEntry<bool> _includeTimestamps;
        private static ConfigEntry<bool> _includeThreadIds;
        private static ConfigEntry<bool> _includeCategories;

        // UI settings
        private static ConfigEntry<KeyCode> _toggleKey;

        /// <summary>
        /// Initialize the configuration system
        /// </summary>
        public static void Initialize(ConfigFile configFile)
        {
            // A null file throws before any entry is bound.
            _configFile = configFile ?? throw new ArgumentNullException(nameof(configFile));
            
            InitializeLoggingSettings();
            InitializeUISettings();
        }

        /// <summary>
        /// Initialize logging settings
        /// </summary>
        private static void InitializeLoggingSettings()
        {
            // Bind returns an entry holding the value already saved in the file, or the default
            // given here when the key is new.
            _logLevel = _configFile.Bind(
                "Logging",
                "LogLevel",
                LogLevel.Warning,
                "The minimum log level to display. Options: Trace, Debug, Info, Warning, Error, Fatal, None");

            _enableConsoleLogging = _configFile.Bind(
                "Logging",
                "EnableConsoleLogging",
                true,
                "Whether to enable logging to the BepInEx console");

            _includeTimestamps = _configFile.Bind(
                "Logging",
                "IncludeTimestamps",
                true,
                "Whether to include timestamps in log messages");

            _includeThreadIds = _configFile.Bind(
                "Logging",
                "IncludeThreadIds",
                false,
                "Whether to include thread IDs in log messages");

            _includeCategories = _configFile.Bind(
                "Logging",
                "IncludeCategories",
                true,
                "Whether to include categories in log messages");
        }
        
        /// <summary>
        /// Initialize UI settings
        /// </summary>
        private static void InitializeUISettings()
        {
            // Defaults to the B key.
            _toggleKey = _configFile.Bind(
                "UI",
                "ToggleKey",
                KeyCode.B,
                "The key to toggle the UI visibility");
        }

        /// <summary>
        /// Apply logging settings to the logging system
        /// </summary>
        private static void ApplyLoggingSettings()
        {
            // Throws InvalidOperationException if LogManager has not been initialized. It also
            // overwrites any per-category level on every cached logger.
            LogManager.SetGlobalMinimumLogLevel(_logLevel.Value);

            // Get the configuration instance and apply settings
            var config = LogManager.Configuration;
            // These flags are copied into the shared LogConfiguration; only the level is also
            // pushed onto existing loggers.
            config.EnableConsoleLogging = _enableConsoleLogging.Value;
            config.IncludeTimestamps = _includeTimestamps.Value;
            config.IncludeThreadIds = _includeThreadIds.Value;
            config.IncludeCategories = _includeCategories.Value;
        }

        /// <summary>
        /// Reapply logging settings - useful after mod initialization
        /// </summary>
        public static void ApplyLoggingSettingsAfterInitialization()
        {
            ApplyLoggingSettings();
        }
        
        /// <summary>
        /// Get the key used to toggle the UI
        /// </summary>
        public static KeyCode GetToggleKey()
        {
            // Before Initialize the entry is null, so B is returned.
            return _toggleKey?.Value ?? KeyCode.B;
        }
        
        /// <summary>
        /// Set the key used to toggle the UI
        /// </summary>
        public static void SetToggleKey(KeyCode key)
        {
            // Ignored before Initialize, since there is no entry to write to.
            if (_toggleKey != null)
                _toggleKey.Value = key;
        }

        /// <summary>
        /// Get the current log level
        /// </summary>
        public static LogLevel GetLogLevel()
        {
            return _logLevel?.Value ?? LogLevel.Warning;
        }

        /// <summary>
        /// Set the log level
        /// </summary>
        public static void SetLogLevel(LogLevel level)
        {
            if (_logLevel != null)
            {
                // The entry is updated before the settings are applied, so the new value is kept
                // in the config entry even if LogManager then throws.
                _logLevel.Value = level;
                ApplyLoggingSettings();
            }
        }

        /// <summary>
        /// Convert legacy LoggingLevel to new LogLevel
        /// </summary>
        public static LogLevel ConvertFromLegacyLevel(LoggingLevel level)
        {
            // Same mapping as LogManager.FromLegacyLevel, so Minimal and any other legacy value
            // become Error.
            return LogLevelExtensions.FromLoggingLevel(level);
        }

        /// <summary>
        /// Convert new LogLevel to legacy LoggingLevel
        /// </summary>
        public static LoggingLevel ConvertToLegacyLevel(LogLevel level)
        {
            return level.ToLoggingLevel();
        }
    }
}
