/*
 * Stand-in for BepInEx's ManualLogSource: each message is written as one line, with its level and
 * the source's name, to standard output, which stands for the BepInEx console.
 */
using System;

namespace BepInEx.Logging
{
    /// <summary>
    /// A named log source.
    /// </summary>
    public class ManualLogSource
    {
        /// <summary>The source's name.</summary>
        public string SourceName { get; }

        /// <summary>Creates a log source.</summary>
        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        /// <summary>Logs at Debug level.</summary>
        public void LogDebug(object data) => Write("Debug", data);

        /// <summary>Logs at Info level.</summary>
        public void LogInfo(object data) => Write("Info", data);

        /// <summary>Logs at Message level.</summary>
        public void LogMessage(object data) => Write("Message", data);

        /// <summary>Logs at Warning level.</summary>
        public void LogWarning(object data) => Write("Warning", data);

        /// <summary>Logs at Error level.</summary>
        public void LogError(object data) => Write("Error", data);

        /// <summary>Logs at Fatal level.</summary>
        public void LogFatal(object data) => Write("Fatal", data);

        private void Write(string level, object data)
        {
            Console.Out.WriteLine($"[{level,-7}:{SourceName}] {data}");
        }
    }
}
