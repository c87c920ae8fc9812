/*
 * Implements ILogger on top of one host log source for a single category. Each call is checked
 * against the minimum level, wrapped in a LogEntry and passed through a LogFilter owned by this
 * logger. The entry is then formatted in its short layout and sent to the host method for its
 * severity. The level is held both here and on the filter, and the MinimumLogLevel setter keeps
 * the two equal. The convenience methods only pick a level and hand off to the two Log overloads.
 */
using System;

namespace galdafen.Logging.Loggers
{
    /// <summary>
    /// A logger that uses BepInEx's logging system.
    /// </summary>
    public class BepInExLogger : ILogger
    {
        private readonly BepInEx.Logging.ManualLogSource _logSource;
        private readonly string _category;
        private LogLevel _minimumLogLevel;
        /// <summary>
        /// A new LogFilter for each logger, separate from the configuration's filter, starting with
        /// no patterns or categories.
        /// </summary>
        private readonly LogFilter _filter;

        public LogLevel MinimumLogLevel
        {
            get => _minimumLogLevel;
            set
            {
                _minimumLogLevel = value;
                // Both copies are updated, so the early checks in the Log methods and the filter
                // always use the same level.
                _filter.MinimumLevel = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BepInExLogger"/> class.
        /// </summary>
        /// <param name="logSource">The BepInEx log source to use.</param>
        /// <param name="category">Optional category name for the logger.</param>
        /// <param name="minimumLogLevel">The minimum log level to output.</param>
        public BepInExLogger(BepInEx.Logging.ManualLogSource logSource, string category = null, LogLevel minimumLogLevel = LogLevel.Warning)
        {
            // A null source is rejected here, so every later write can use it without a check; a
            // null category becomes "Default".
            _logSource = logSource ?? throw new ArgumentNullException(nameof(logSource));
            _category = category ?? "Default";
            _minimumLogLevel = minimumLogLevel;
            _filter = new LogFilter();
            _filter.MinimumLevel = minimumLogLevel;
        }

        /// <summary>
        /// Logs the specified message at the specified level.
        /// </summary>
        public void Log(LogLevel level, string message)
        {
            // Skip if below minimum level - no need to allocate/format a message
            if (level < MinimumLogLevel)
                return;
            
            // Quick null-check before creating a LogEntry
            if (string.IsNullOrEmpty(message))
                return;
            
            // Use a new LogEntry for filtering
            var entry = new LogEntry(level, message, _category);
            // Null or empty messages have already been dropped silently. Example: at minimum Info,
            // a Debug call returns before any entry is allocated, while an Info call builds an
            // entry, passes the filter and reaches the host as "INFO    [Net]: text".
            if (_filter.ShouldFilter(entry))
                return;

            // Format the message for BepInEx
            LogToBepInEx(level, FormatMessage(entry));
        }

        /// <summary>
        /// Logs the specified message and exception at the specified level.
        /// </summary>
        public void Log(LogLevel level, string message, Exception exception)
        {
            // Skip if below minimum level - no need to allocate/format a message
            if (level < MinimumLogLevel)
                return;
                
            // If no exception, just use the regular log method
            if (exception == null)
            {
                // Without an exception the call goes to the simpler overload, which also drops
                // empty messages.
                Log(level, message);
                return;
            }

            // With an exception, an empty or null message is still logged, because this path has
            // no empty-message check and LogEntry turns null into an empty string.
            var entry = new LogEntry(level, message, _category, exception);
            if (_filter.ShouldFilter(entry))
                return;

            // Format the message for BepInEx
            string formattedMessage = FormatMessage(entry);
            // The short layout already ends with " | Exception: " and the exception message; the
            // full message and the stack trace are then added on separate lines.
            string combinedMessage = formattedMessage + Environment.NewLine + 
                                    "Exception: " + exception.Message + Environment.NewLine + 
                                    "StackTrace: " + exception.StackTrace;

            LogToBepInEx(level, combinedMessage);
        }

        private void LogToBepInEx(LogLevel level, string message)
        {
            switch (level)
            {
                // Trace goes through the host's debug output with a "[TRACE] " prefix, so it can
                // be told apart from Debug there.
                case LogLevel.Trace:
                    _logSource.LogDebug("[TRACE] " + message);
                    break;
                case LogLevel.Debug:
                    _logSource.LogDebug(message);
                    break;
                case LogLevel.Info:
                    _logSource.LogInfo(message);
                    break;
                case LogLevel.Warning:
                    _logSource.LogWarning(message);
                    break;
                case LogLevel.Error:
                    _logSource.LogError(message);
                    break;
                case LogLevel.Fatal:
                    _logSource.LogFatal(message);
                    break;
                // None and any unnamed value go to the host's general message output.
                default:
                    _logSource.LogMessage(message);
                    break;
            }
        }

        #region ILogger Convenience Methods

        /// <summary>
        /// The level test here repeats the one in Log, so it changes no output; it only makes the
        /// call return sooner.
        /// </summary>
        public void Debug(string message)
        {
            // Early return if under minimum level - prevents unnecessary method call overhead
            if (LogLevel.Debug < MinimumLogLevel)
                return;
                
            Log(LogLevel.Debug, message);
        }

        public void Info(string message)
        {
            if (LogLevel.Info < MinimumLogLevel)
                return;
                
            Log(LogLevel.Info, message);
        }

        public void Warning(string message)
        {
            if (LogLevel.Warning < MinimumLogLevel)
                return;
                
            Log(LogLevel.Warning, message);
        }

        public void Warning(string message, Exception exception)
        {
            if (LogLevel.Warning < MinimumLogLevel)
                return;
                
            Log(LogLevel.Warning, message, exception);
        }

        public void Error(string message)
        {
            if (LogLevel.Error < MinimumLogLevel)
                return;
                
            Log(LogLevel.Error, message);
        }

        public void Error(string message, Exception exception)
        {
            if (LogLevel.Error < MinimumLogLevel)
                return;
                
            Log(LogLevel.Error, message, exception);
        }

        public void Fatal(string message)
        {
            if (LogLevel.Fatal < MinimumLogLevel)
                return;
                
            Log(LogLevel.Fatal, message);
        }

        public void Fatal(string message, Exception exception)
        {
            if (LogLevel.Fatal < MinimumLogLevel)
                return;
                
            Log(LogLevel.Fatal, message, exception);
        }

        /// <summary>
        /// LoggerFactory.FlushAll and LogManager.Shutdown call this, so it must stay free of
        /// exceptions.
        /// </summary>
        public void Flush()
        {
            // BepInEx logger doesn't require explicit flushing,
            // but we keep this method for consistency with the interface
        }

        #endregion

        #region Private Methods and Utilities

        /// <summary>
        /// Always the short layout, so no timestamp or thread id reaches the host from this logger.
        /// </summary>
        private string FormatMessage(LogEntry entry)
        {
            return entry.ToShortString();
        }

        #endregion
    }
}
