/*
 * Maps between LogLevel and the older LoggingLevel scale in both directions, collapsing several
 * LogLevel values onto one legacy value.
 */

namespace galdafen.Logging
{
    /// <summary>
    /// Extension methods for LogLevel
    /// </summary>
    public static class LogLevelExtensions
    {
        /// <summary>
        /// Converts a LogLevel to a legacy LoggingLevel.
        /// </summary>
        /// <param name="level">The log level.</param>
        /// <returns>The equivalent legacy logging level.</returns>
        public static LoggingLevel ToLoggingLevel(this LogLevel level)
        {
            switch (level)
            {
                // Trace and Debug both become Debug, so the difference between them is lost on
                // conversion.
                case LogLevel.Trace:
                case LogLevel.Debug:
                    return LoggingLevel.Debug;
                case LogLevel.Info:
                    return LoggingLevel.Verbose;
                case LogLevel.Warning:
                    return LoggingLevel.Normal;
                // Error, Fatal, None and any unnamed value all become Minimal.
                default:
                    return LoggingLevel.Minimal;
            }
        }

        /// <summary>
        /// Converts a legacy LoggingLevel to a LogLevel.
        /// </summary>
        /// <param name="level">The legacy logging level.</param>
        /// <returns>The equivalent LogLevel.</returns>
        public static LogLevel FromLoggingLevel(LoggingLevel level)
        {
            switch (level)
            {
                case LoggingLevel.Debug:
                    return LogLevel.Debug;
                case LoggingLevel.Verbose:
                    return LogLevel.Info;
                case LoggingLevel.Normal:
                    return LogLevel.Warning;
                // Minimal and any other legacy value come back as Error, so Fatal or None
                // converted out and back returns Error.
                default:
                    return LogLevel.Error;
            }
        }
    }
}
