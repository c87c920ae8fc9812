/*
 * Front door for the logging system. Initialize connects the host's log source to LoggerFactory
 * and creates the "Default" logger. After that, GetLogger hands out loggers per category or per
 * type, and LogManager caches them on top of the factory's own cache. Level changes made here are
 * written into the shared LogConfiguration and also onto every logger already cached, while
 * loggers created later read their starting level from the configuration. Every member that reads
 * or changes loggers throws until Initialize has run, and Shutdown returns the system to that
 * uninitialized state.
 */
using System;
using System.Collections.Generic;
using galdafen.Logging.Loggers;

namespace galdafen.Logging
{
    /// <summary>
    /// Central manager for the logging system.
    /// </summary>
    public static class LogManager
    {
        /// <summary>
        /// Read without the lock as a fast path and checked again inside it, so only one caller
        /// ever performs setup or teardown.
        /// </summary>
        private static bool _initialized = false;
        private static readonly object _initLock = new object();

        // Cache for category-specific loggers
        private static readonly Dictionary<Type, ILogger> _typeLoggers = new Dictionary<Type, ILogger>();
        /// <summary>
        /// Names are compared ignoring case, as in the factory's cache, so "Net" and "net" give the
        /// same logger. Type loggers are created in the factory under the type's short name, so a
        /// type and a category with that name share one instance.
        /// </summary>
        private static readonly Dictionary<string, ILogger> _categoryLoggers = new Dictionary<string, ILogger>(StringComparer.OrdinalIgnoreCase);

        // Default logger used when no specific logger is requested
        private static ILogger _defaultLogger;

        /// <summary>
        /// Gets the global log configuration.
        /// </summary>
        public static LogConfiguration Configuration => LogConfiguration.Instance;

        /// <summary>
        /// Initializes the logging system with the specified BepInEx logger.
        /// </summary>
        /// <param name="bepInExLogSource">The BepInEx log source.</param>
        public static void Initialize(BepInEx.Logging.ManualLogSource bepInExLogSource)
        {
            if (_initialized)
                return;

            lock (_initLock)
            {
                // Second check under the lock: a thread that waited here while another finished
                // setup must not run it again.
                if (_initialized)
                    return;

                try
                {
                    // Initialize the logger factory with the BepInEx log source
                    LoggerFactory.Initialize(bepInExLogSource);

                    // Create the default logger
                    _defaultLogger = LoggerFactory.GetLogger("Default");

                    // Apply configuration to all loggers
                    ApplyConfigurationToLoggers();

                    _initialized = true;

                    // Log initialization success
                    _defaultLogger.Info("Logging system initialized successfully");
                }
                catch (Exception ex)
                {
                    // If initialization fails, we need to fall back to the original logger
                    bepInExLogSource.LogError($"Failed to initialize logging system: {ex.Message}");
                    bepInExLogSource.LogError(ex.StackTrace);

                    // Set up a minimal functioning state with just the BepInEx logger
                    _defaultLogger = LoggerFactory.GetLogger("Default");
                    // The system is marked initialized even after a failure, so GetLogger and the
                    // other members keep working with whatever default logger could be made
                    // instead of throwing.
                    _initialized = true;
                }
            }
        }

        /// <summary>
        /// Applies the current configuration to all loggers.
        /// </summary>
        private static void ApplyConfigurationToLoggers()
        {
            // Update minimum log levels
            foreach (var logger in _typeLoggers.Values)
            {
                // Every cached logger is first reset to the default level. The loop further down
                // then changes only the categories that have their own level, so the order of the
                // two passes decides which value wins.
                logger.MinimumLogLevel = Configuration.DefaultMinimumLogLevel;
            }

            foreach (var logger in _categoryLoggers.Values)
            {
                logger.MinimumLogLevel = Configuration.DefaultMinimumLogLevel;
            }

            if (_defaultLogger != null)
            {
                _defaultLogger.MinimumLogLevel = Configuration.DefaultMinimumLogLevel;
            }

            // Apply category-specific log levels
            foreach (var kvp in Configuration.CategoryLogLevels)
            {
                // Only category loggers already cached are touched here. A category level with no
                // cached logger is read by LoggerFactory when that logger is first created, and
                // type loggers are never given category levels here.
                if (_categoryLoggers.TryGetValue(kvp.Key, out var logger))
                {
                    logger.MinimumLogLevel = kvp.Value;
                }
            }
        }

        /// <summary>
        /// Gets a logger for a specific category.
        /// </summary>
        /// <param name="category">The category name.</param>
        /// <returns>A logger for the specified category.</returns>
        public static ILogger GetLogger(string category)
        {
            EnsureInitialized();

            // A blank or null name returns the default logger rather than creating a new category.
            if (string.IsNullOrWhiteSpace(category))
                return _defaultLogger;

            // The dictionary itself is the lock object, so lookup and insertion happen as one step
            // and two threads asking for a new name get the same instance.
            lock (_categoryLoggers)
            {
                if (_categoryLoggers.TryGetValue(category, out var logger))
                    return logger;

                // Comes from the factory's cache when the name already exists there, for example
                // when the same name was first requested through a type.
                logger = LoggerFactory.GetLogger(category);
                _categoryLoggers[category] = logger;

                return logger;
            }
        }

        /// <summary>
        /// Gets a logger for the specified type.
        /// </summary>
        /// <typeparam name="T">The type to create a logger for.</typeparam>
        /// <returns>A logger for the specified type.</returns>
        public static ILogger GetLogger<T>()
        {
            EnsureInitialized();

            Type type = typeof(T);

            lock (_typeLoggers)
            {
                if (_typeLoggers.TryGetValue(type, out var logger))
                    return logger;

                // The factory keys this by typeof(T).Name, so two types with the same short name
                // in different namespaces end up with the same logger.
                logger = LoggerFactory.GetLogger<T>();
                _typeLoggers[type] = logger;

                return logger;
            }
        }

        /// <summary>
        /// Gets a logger for the specified type.
        /// </summary>
        /// <param name="type">The type to create a logger for.</param>
        /// <returns>A logger for the specified type.</returns>
        public static ILogger GetLogger(Type type)
        {
            EnsureInitialized();

            // Null is checked after the initialization guard, so an uninitialized system reports
            // InvalidOperationException first.
            if (type == null)
                throw new ArgumentNullException(nameof(type));

            lock (_typeLoggers)
            {
                if (_typeLoggers.TryGetValue(type, out var logger))
                    return logger;

                logger = LoggerFactory.GetLogger(type);
                _typeLoggers[type] = logger;

                return logger;
            }
        }

        /// <summary>
        /// Sets the minimum log level for all loggers.
        /// </summary>
        /// <param name="level">The minimum log level.</param>
        public static void SetGlobalMinimumLogLevel(LogLevel level)
        {
            EnsureInitialized();

            // The level is written into both the configuration and its filter, so loggers created
            // afterwards start at it unless the configuration holds a category-specific level for
            // their name.
            Configuration.DefaultMinimumLogLevel = level;
            Configuration.Filter.MinimumLevel = level;

            // Apply to all cached loggers
            lock (_categoryLoggers)
            {
                // Cached loggers are overwritten even if they had a category-specific level. The
                // stored category levels stay in the configuration and reach only loggers the
                // factory creates later.
                foreach (var logger in _categoryLoggers.Values)
                {
                    logger.MinimumLogLevel = level;
                }
            }

            lock (_typeLoggers)
            {
                foreach (var logger in _typeLoggers.Values)
                {
                    logger.MinimumLogLevel = level;
                }
            }

            // Set outside the two locks; this is the same instance the factory holds under
            // "Default".
            _defaultLogger.MinimumLogLevel = level;
        }

        /// <summary>
        /// Sets the minimum log level for a specific category.
        /// </summary>
        /// <param name="category">The category to configure.</param>
        /// <param name="level">The minimum log level.</param>
        public static void SetCategoryMinimumLogLevel(string category, LogLevel level)
        {
            EnsureInitialized();

            // The level is stored in the configuration first, so a logger for this category that
            // the factory creates later also starts at it.
            Configuration.SetCategoryLogLevel(category, level);

            lock (_categoryLoggers)
            {
                // Only a logger already cached under this name, compared ignoring case, is updated
                // now.
                if (_categoryLoggers.TryGetValue(category, out var logger))
                {
                    logger.MinimumLogLevel = level;
                }
            }
        }

        /// <summary>
        /// Flushes all loggers, ensuring all pending log messages are written.
        /// </summary>
        public static void FlushAll()
        {
            EnsureInitialized();

            try
            {
                // Errors that escape the factory are written to the process's standard error
                // stream, not through the logging system being flushed.
                LoggerFactory.FlushAll();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"Error flushing loggers: {ex.Message}");
            }
        }

        /// <summary>
        /// Shuts down the logging system, releasing all resources.
        /// </summary>
        public static void Shutdown()
        {
            // Mirrors Initialize: a fast unlocked check, then a second check under the same lock,
            // so Shutdown and Initialize never interleave.
            if (!_initialized)
                return;

            lock (_initLock)
            {
                if (!_initialized)
                    return;

                // FlushAll runs while _initialized is still true, because its EnsureInitialized
                // call would throw if the flag were cleared first.
                try
                {
                    // Flush all loggers
                    FlushAll();

                    // Dispose all loggers
                    LoggerFactory.DisposeAll();

                    // The caches are cleared so a later Initialize starts empty, matching the
                    // factory cache that DisposeAll emptied. If flushing or disposing throws,
                    // these lines are skipped and the system stays marked initialized.
                    _initialized = false;
                    _defaultLogger = null;
                    lock (_typeLoggers)
                    {
                        _typeLoggers.Clear();
                    }
                    lock (_categoryLoggers)
                    {
                        _categoryLoggers.Clear();
                    }
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"Error shutting down logging system: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Provides backward compatibility with the old log level system.
        /// </summary>
        /// <param name="level">The legacy logging level.</param>
        /// <returns>The equivalent LogLevel.</returns>
        public static LogLevel FromLegacyLevel(LoggingLevel level)
        {
            // The conversion does not round-trip every value. Trace becomes Debug and comes back
            // as Debug, and Fatal or None come back as Error.
            return LogLevelExtensions.FromLoggingLevel(level);
        }

        /// <summary>
        /// Provides backward compatibility with the old log level system.
        /// </summary>
        /// <param name="level">The LogLevel.</param>
        /// <returns>The equivalent legacy logging level.</returns>
        public static LoggingLevel ToLegacyLevel(LogLevel level)
        {
            return level.ToLoggingLevel();
        }

        /// <summary>
        /// Ensures the logging system has been initialized.
        /// </summary>
        private static void EnsureInitialized()
        {
            // Calls made before Initialize or after Shutdown throw here.
            if (!_initialized)
                throw new InvalidOperationException("Logging system has not been initialized. Call Initialize() first.");
        }
    }
}
