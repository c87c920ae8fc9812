namespace galdafen.Logging
{
    /// <summary>
    /// Represents the severity level of a log entry.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Extremely detailed debugging information
        /// </summary>
        Trace = 0,

        /// <summary>
        /// Standard debugging information
        /// </summary>
        Debug = 1,

        /// <summary>
        /// Normal operational information
        /// </summary>
        Info = 2,

        /// <summary>
        /// Potentially harmful situations that may require attention
        /// </summary>
        Warning = 3,

        /// <summary>
        /// Error events that might still allow the application to continue
        /// </summary>
        Error = 4,

        /// <summary>
        /// Very severe error events that will presumably lead to application abort
        /// </summary>
        Fatal = 5,

        /// <summary>
        /// Logging is turned off
        /// </summary>
        None = 6
    }
}
