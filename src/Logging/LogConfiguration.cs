/*
 * Holds the process-wide logging options as one instance created on first use: the default minimum
 * level, output flags, per-category levels, and a LogFilter preloaded with texts to exclude.
 * Wherever this class changes the default level, it sets the filter's minimum to the same value.
 * Options can be written to and read back from a plain key=value text file. Blank lines and lines
 * starting with '#' are skipped, and values that do not parse leave the current setting unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace galdafen.Logging
{
    /// <summary>
    /// Configuration for the logging system.
    /// </summary>
    public class LogConfiguration
    {
        private static LogConfiguration _instance;
        private static readonly object _lock = new object();

        /// <summary>
        /// Gets the singleton instance of the logging configuration.
        /// </summary>
        public static LogConfiguration Instance
        {
            get
            {
                // The unlocked test avoids taking the lock on every read. The test inside the lock
                // stops two threads that both saw null from building two instances.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new LogConfiguration();
                        }
                    }
                }

                return _instance;
            }
        }

        // Minimum log level for all loggers
        public LogLevel DefaultMinimumLogLevel { get; set; } = LogLevel.Warning;

        // Whether to log to the BepInEx console
        public bool EnableConsoleLogging { get; set; } = true;

        // Whether to include timestamps in log messages
        public bool IncludeTimestamps { get; set; } = true;

        // Whether to include category names in log messages
        public bool IncludeCategories { get; set; } = true;

        // Whether to log to Unity's debug log
        public bool EnableUnityLogging { get; set; } = false;

        // Whether to include thread IDs in log messages
        public bool IncludeThreadIds { get; set; } = false;

        // Log category-specific minimum levels
        public Dictionary<string, LogLevel> CategoryLogLevels { get; } = new Dictionary<string, LogLevel>(StringComparer.OrdinalIgnoreCase);

        // Log filtering options
        public LogFilter Filter { get; } = new LogFilter();

        /// <summary>
        /// Private, so Instance is the only way to get a configuration.
        /// </summary>
        private LogConfiguration()
        {
            // Setup default filters
            SetupDefaultFilters();
        }

        /// <summary>
        /// Setup default log filters
        /// </summary>
        private void SetupDefaultFilters()
        {
            // Add default exclusion patterns
            Filter.AddExcludePattern("B key press");
            // Plain matching in LogFilter is case-sensitive, which is why lower- and upper-case
            // forms are listed separately. When this filter is applied, any message containing one
            // of these texts is dropped at every level.
            Filter.AddExcludePattern("toggle");
            Filter.AddExcludePattern("Toggle");
            Filter.AddExcludePattern("visibility");
            Filter.AddExcludePattern("cooldown");
            Filter.AddExcludePattern("window");
            Filter.AddExcludePattern("Window");

            // Exclude low-priority messages by default
            Filter.MinimumLevel = DefaultMinimumLogLevel;
        }

        /// <summary>
        /// Sets the minimum log level for a specific category.
        /// </summary>
        public void SetCategoryLogLevel(string category, LogLevel level)
        {
            // Blank names are ignored rather than stored, so no blank key ever enters
            // CategoryLogLevels.
            if (string.IsNullOrWhiteSpace(category))
                return;

            // Overwrites any earlier level for the same name, compared ignoring case.
            CategoryLogLevels[category] = level;
        }

        /// <summary>
        /// Gets the minimum log level for a specific category.
        /// </summary>
        public LogLevel GetCategoryLogLevel(string category)
        {
            // Example: with the default at Warning and "UI" stored at Error, "ui" gives Error,
            // while "Net" and a blank name give Warning.
            if (string.IsNullOrWhiteSpace(category) || !CategoryLogLevels.TryGetValue(category, out LogLevel level))
                return DefaultMinimumLogLevel;

            return level;
        }

        /// <summary>
        /// Loads configuration from a file.
        /// </summary>
        public bool LoadFromFile(string filePath)
        {
            try
            {
                // A missing file returns false and leaves every setting as it was.
                if (!File.Exists(filePath))
                    return false;

                // Process each line of the config file
                // Assumes a simple key=value format
                var lines = File.ReadAllLines(filePath);
                var config = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

                foreach (var line in lines)
                {
                    string trimmedLine = line.Trim();
                    // Whitespace around the line is removed first, so indented comment lines are
                    // also skipped.
                    if (string.IsNullOrWhiteSpace(trimmedLine) || trimmedLine.StartsWith("#"))
                        continue;

                    int equalsIndex = trimmedLine.IndexOf('=');
                    // Requiring a position above zero skips lines with no '=' and lines whose key
                    // would be empty. Only the first '=' splits, so a value may itself contain
                    // '='. Example: "IncludeTimestamps = false" gives the key IncludeTimestamps
                    // and the value false.
                    if (equalsIndex > 0)
                    {
                        string key = trimmedLine.Substring(0, equalsIndex).Trim();
                        string value = trimmedLine.Substring(equalsIndex + 1).Trim();
                        // A key repeated later in the file overwrites the earlier value.
                        config[key] = value;
                    }
                }

                // Apply configuration values
                if (config.TryGetValue("DefaultMinimumLogLevel", out string levelStr) &&
                    Enum.TryParse(levelStr, true, out LogLevel level))
                {
                    // Parsing ignores case, so "warning" is accepted; Enum.TryParse also accepts
                    // numeric text.
                    DefaultMinimumLogLevel = level;
                    Filter.MinimumLevel = level;
                }

                // The six keys tested here and the CategoryLogLevel:<name> lines change settings;
                // any other key in the file has no effect in this method.
                if (config.TryGetValue("EnableConsoleLogging", out string consoleStr) &&
                    bool.TryParse(consoleStr, out bool console))
                {
                    EnableConsoleLogging = console;
                }

                if (config.TryGetValue("EnableUnityLogging", out string unityStr) &&
                    bool.TryParse(unityStr, out bool unity))
                {
                    EnableUnityLogging = unity;
                }

                if (config.TryGetValue("IncludeTimestamps", out string timestampStr) &&
                    bool.TryParse(timestampStr, out bool timestamp))
                {
                    IncludeTimestamps = timestamp;
                }

                if (config.TryGetValue("IncludeThreadIds", out string threadsStr) &&
                    bool.TryParse(threadsStr, out bool threads))
                {
                    IncludeThreadIds = threads;
                }

                if (config.TryGetValue("IncludeCategories", out string categoriesStr) &&
                    bool.TryParse(categoriesStr, out bool categories))
                {
                    IncludeCategories = categories;
                }

                foreach (var kvp in config)
                {
                    if (kvp.Key.StartsWith("CategoryLogLevel:", StringComparison.OrdinalIgnoreCase) &&
                        Enum.TryParse(kvp.Value, true, out LogLevel categoryLevel))
                    {
                        SetCategoryLogLevel(kvp.Key.Substring("CategoryLogLevel:".Length), categoryLevel);
                    }
                }

                // True means the file was read, even if none of its keys were recognised or
                // parsed.
                return true;
            }
            catch (Exception)
            {
                // Any exception while reading, such as a file that cannot be opened, returns
                // false.
                return false;
            }
        }

        /// <summary>
        /// Saves configuration to a file.
        /// </summary>
        public bool SaveToFile(string filePath)
        {
            try
            {
                // A StreamWriter opened with only a path overwrites an existing file, and
                // disposing it flushes everything before the method returns.
                using (StreamWriter writer = new StreamWriter(filePath))
                {
                    writer.WriteLine("# galdafen Logging Configuration");
                    writer.WriteLine("# Generated on " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    writer.WriteLine();

                    // Values are written in their default text forms, such as Warning and True,
                    // which the parse calls in LoadFromFile accept.
                    writer.WriteLine($"DefaultMinimumLogLevel={DefaultMinimumLogLevel}");
                    writer.WriteLine($"EnableConsoleLogging={EnableConsoleLogging}");
                    writer.WriteLine($"EnableUnityLogging={EnableUnityLogging}");
                    writer.WriteLine($"IncludeTimestamps={IncludeTimestamps}");
                    writer.WriteLine($"IncludeThreadIds={IncludeThreadIds}");
                    writer.WriteLine($"IncludeCategories={IncludeCategories}");

                    writer.WriteLine();
                    writer.WriteLine("# Category-specific log levels");
                    foreach (var kvp in CategoryLogLevels)
                    {
                        // Written as CategoryLogLevel:name=level, so the key before '=' holds the
                        // prefix, the colon and the category name.
                        writer.WriteLine($"CategoryLogLevel:{kvp.Key}={kvp.Value}");
                    }
                }

                return true;
            }
            catch (Exception)
            {
                // Any write error, such as a directory that does not exist, returns false.
                return false;
            }
        }
    }
}
