/*
 * Test helpers. Session runs the plugin as the example program does, in a fresh working
 * directory, with the plugin's log captured; Run sends one command and returns what the last
 * frame drew. ConsoleCapture only captures standard output. Tests run one at a time, because the
 * plugin keeps static state.
 */
using System;
using System.IO;
using galdafen.Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace galdafen.Tests
{
    /// <summary>
    /// Captures standard output, where the BepInEx stand-in logs, until disposed; then every
    /// GameObject is destroyed.
    /// </summary>
    public class ConsoleCapture : IDisposable
    {
        private readonly TextWriter _oldOut = Console.Out;

        /// <summary>What was written to standard output.</summary>
        public StringWriter Log { get; } = new StringWriter();

        /// <summary>Starts capturing.</summary>
        public ConsoleCapture()
        {
            Console.SetOut(Log);
            PlayerLoop.SetScreenSize(1920, 1080);
        }

        /// <summary>Quits the game and stops capturing.</summary>
        public virtual void Dispose()
        {
            PlayerLoop.Quit();
            Console.SetOut(_oldOut);
        }
    }

    /// <summary>
    /// The plugin loaded by the example's Game in its own working directory.
    /// </summary>
    public class Session : ConsoleCapture
    {
        private readonly string _oldDirectory = Directory.GetCurrentDirectory();
        private readonly StringWriter _frames = new StringWriter();
        private readonly Game _game;

        /// <summary>The working directory.</summary>
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "dorvolin-" + Guid.NewGuid());

        /// <summary>The plugin's config file.</summary>
        public string ConfigPath => Path.Combine(Folder, "BepInEx", "config", "galdafen.dorvolin.cfg");

        /// <summary>Loads the plugin, with a config file holding the given text if any, and runs a first frame.</summary>
        public Session(string config = null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            if (config != null)
                File.WriteAllText(ConfigPath, config);
            Directory.SetCurrentDirectory(Folder);
            _game = new Game(_frames);
            Run("wait");
        }

        /// <summary>Runs one command and returns what its last frame drew.</summary>
        public string Run(string command)
        {
            _frames.GetStringBuilder().Clear();
            _game.Run(command);
            string text = _frames.ToString();
            int header = text.LastIndexOf("--- frame", StringComparison.Ordinal);
            return header < 0 ? text : text.Substring(text.IndexOf('\n', header) + 1);
        }

        /// <summary>Runs several commands and returns what the last frame drew.</summary>
        public string RunAll(params string[] commands)
        {
            string drawn = "";
            foreach (string command in commands)
                drawn = Run(command);
            return drawn;
        }

        /// <summary>Quits, then removes the working directory.</summary>
        public override void Dispose()
        {
            _game.Quit();
            base.Dispose();
            Directory.SetCurrentDirectory(_oldDirectory);
            Directory.Delete(Folder, true);
        }
    }
}
