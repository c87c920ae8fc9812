/*
 * Builds and caches one BepInExLogger per category name, all writing through the single host log
 * source given to Initialize. Each logger's starting level is read from LogConfiguration only when
 * it is created. Later level changes reach existing loggers only when something sets
 * MinimumLogLevel on them, as LogManager does. Type requests are turned into category names, and
 * FlushAll and DisposeAll walk the same cache under one lock.
 */
using System;
using System.Collections.Generic;
using galdafen.Logging.Loggers;

namespace galdafen.Logging
{
    /// <summary>
    /// Factory for creating and managing loggers.
    /// </summary>
    public static class LoggerFactory
    {
        // Cache of loggers by category
        private static readonly Dictionary<string, ILogger> _loggers = new Dictionary<string, ILogger>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Guards _loggers for lookup, creation, flushing and disposal, so a logger is never
        /// created while the cache is being cleared.
        /// </summary>
        private static readonly object _loggersLock = new object();

        // BepInEx logger for fallback
        private static BepInEx.Logging.ManualLogSource _bepInExLogSource;
        /// <summary>
        /// Taken from the singleton in Initialize and read in CreateLogger for each new logger's
        /// starting level.
        /// </summary>
        private static LogConfiguration _configuration;

        /// <summary>
        /// Initializes the logger factory with the specified BepInEx log source.
        /// </summary>
        /// <param name="bepInExLogSource">The BepInEx log source.</param>
        public static void Initialize(BepInEx.Logging.ManualLogSource bepInExLogSource)
        {
            // Calling Initialize again changes the source only for loggers created afterwards;
            // loggers already cached keep the source they were built with.
            _bepInExLogSource = bepInExLogSource ?? throw new ArgumentNullException(nameof(bepInExLogSource));
            _configuration = LogConfiguration.Instance;
        }

        /// <summary>
        /// Gets a logger for the specified category.
        /// </summary>
        /// <param name="category">The log category.</param>
        /// <returns>A logger instance.</returns>
        public static ILogger GetLogger(string category)
        {
            // Blank names fall back to "Default", the same logger LogManager uses as its default.
            if (string.IsNullOrWhiteSpace(category))
                category = "Default";

            lock (_loggersLock)
            {
                if (_loggers.TryGetValue(category, out ILogger logger))
                    return logger;

                logger = CreateLogger(category);
                _loggers[category] = logger;
                return logger;
            }
        }

        /// <summary>
        /// Gets a logger for the specified type.
        /// </summary>
        /// <typeparam name="T">The type to create a logger for.</typeparam>
        /// <returns>A logger instance.</returns>
        public static ILogger GetLogger<T>()
        {
            // Uses the short type name, so a type and a category string with that name share a
            // logger, as do same-named types from different namespaces.
            return GetLogger(typeof(T).Name);
        }

        /// <summary>
        /// Gets a logger for the specified type.
        /// </summary>
        /// <param name="type">The type to create a logger for.</param>
        /// <returns>A logger instance.</returns>
        public static ILogger GetLogger(Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));

            return GetLogger(type.Name);
        }

        /// <summary>
        /// Creates a new logger for the specified category.
        /// </summary>
        /// <param name="category">The log category.</param>
        /// <returns>A new logger instance.</returns>
        private static ILogger CreateLogger(string category)
        {
            // Reached only through GetLogger, so asking for a logger before Initialize throws here
            // instead of building a logger with no source.
            if (_bepInExLogSource == null)
                throw new InvalidOperationException("LoggerFactory has not been initialized");

            // Example: with the default at Warning and Debug stored for "Net", a new "net" logger
            // starts at Debug because lookups ignore case.
            LogLevel minimumLevel = _configuration.GetCategoryLogLevel(category);
            return new BepInExLogger(_bepInExLogSource, category, minimumLevel);
        }

        /// <summary>
        /// Flushes all loggers, ensuring all pending log messages are written.
        /// </summary>
        public static void FlushAll()
        {
            lock (_loggersLock)
            {
                foreach (var logger in _loggers.Values)
                {
                    try
                    {
                        // Each flush is wrapped on its own so one failing logger does not stop the
                        // others from being flushed.
                        logger.Flush();
                    }
                    catch
                    {
                        // Ignore errors during flush
                    }
                }
            }
        }

        /// <summary>
        /// Disposes all loggers, releasing any resources they hold.
        /// </summary>
        public static void DisposeAll()
        {
            lock (_loggersLock)
            {
                foreach (var logger in _loggers.Values)
                {
                    // Only loggers that implement IDisposable are disposed; the rest are simply
                    // dropped from the cache.
                    if (logger is IDisposable disposable)
                    {
                        try
                        {
                            disposable.Dispose();
                        }
                        catch (Exception ex)
                        {
                            _bepInExLogSource?.LogError($"Error disposing logger: {ex.Message}");
                        }
                    }
                }

                // The cache is emptied even when some disposals failed, so the next GetLogger
                // builds new loggers.
                _loggers.Clear();
            }
        }
    }
}
