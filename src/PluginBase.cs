/*
 * The plugin that BepInEx creates. Awake binds the config file, starts logging at the configured
 * level, then builds the overlay: a UIManager on its own GameObject with the toggle key from the
 * config, the five windows, the corner label with the plugin's name and version, and the menu
 * hidden until the toggle key is pressed. CurrentLoggingLevel gives the UI code the configured
 * level on the legacy scale, read afresh on every call. OnDestroy shuts logging down and frees
 * the shared style textures.
 */
using BepInEx;
using galdafen.Configuration;
using galdafen.Logging;
using galdafen.UI.Core;
using galdafen.UI.Windows;
using UnityEngine;

namespace galdafen
{
    /// <summary>
    /// Entry point of the dorvolin plugin.
    /// </summary>
    [BepInPlugin("galdafen.dorvolin", "dorvolin", "1.0.0")]
    public class PluginBase : BaseUnityPlugin
    {
        /// <summary>
        /// The loaded plugin, read by the UI code for the logging level.
        /// </summary>
        public static PluginBase _Instance;

        /// <summary>
        /// The configured log level on the legacy scale.
        /// </summary>
        public LoggingLevel CurrentLoggingLevel => ConfigManager.ConvertToLegacyLevel(ConfigManager.GetLogLevel());

        void Awake()
        {
            _Instance = this;

            // LogManager must be initialized before the logging settings are applied.
            ConfigManager.Initialize(Config);
            LogManager.Initialize(Logger);
            ConfigManager.ApplyLoggingSettingsAfterInitialization();

            UIManager.Logger = Logger;
            UIManager uiManager = new GameObject("dorvolin UI").AddComponent<UIManager>();
            uiManager.ToggleKey = ConfigManager.GetToggleKey();
            uiManager.RegisterWindow(new MainWindow());
            uiManager.RegisterWindow(new SearchWindow());
            uiManager.RegisterWindow(new TextViewerWindow());
            uiManager.RegisterWindow(new CommandConsoleWindow());
            uiManager.RegisterWindow(new SettingsWindow());
            uiManager.AddAlwaysVisibleLabel("dorvolin v1.0.0");

            // Hidden at start, so the first press of the toggle key opens the menu.
            uiManager.SetVisibility(false);
        }

        void OnDestroy()
        {
            LogManager.Shutdown();
            UIStyles.Cleanup();
        }
    }
}
