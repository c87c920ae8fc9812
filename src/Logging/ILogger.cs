using System;

namespace galdafen.Logging
{
    /// <summary>
    /// Provides a unified interface for logging throughout the application.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Logs the specified message at the specified level.
        /// </summary>
        void Log(LogLevel level, string message);

        /// <summary>
        /// Logs a debug message.
        /// </summary>
        void Debug(string message);

        /// <summary>
        /// Logs an info message.
        /// </summary>
        void Info(string message);

        /// <summary>
        /// Logs a warning message.
        /// </summary>
        void Warning(string message);

        /// <summary>
        /// Logs a warning message and exception.
        /// </summary>
        void Warning(string message, Exception exception);

        /// <summary>
        /// Logs an error message.
        /// </summary>
        void Error(string message);

        /// <summary>
        /// Logs an error message and exception.
        /// </summary>
        void Error(string message, Exception exception);

        /// <summary>
        /// Gets or sets the minimum log level.
        /// </summary>
        LogLevel MinimumLogLevel { get; set; }

        /// <summary>
        /// Logs the specified message and exception at the specified level.
        /// </summary>
        void Log(LogLevel level, string message, Exception exception);

        /// <summary>
        /// Logs a fatal message.
        /// </summary>
        void Fatal(string message);

        /// <summary>
        /// Logs a fatal message and exception.
        /// </summary>
        void Fatal(string message, Exception exception);

        /// <summary>
        /// Flushes any buffered log messages.
        /// </summary>
        void Flush();
    }
}
