/*
 * Captures one log event at construction: its time, level, message, category, optional exception
 * and creating thread. It turns the event into text in a long or a short layout. No property can
 * change after the constructor, so each layout is built on first request and the same string is
 * returned afterwards.
 */
using System;
using System.Threading;

namespace galdafen.Logging
{
    /// <summary>
    /// Represents a log entry with metadata and message.
    /// </summary>
    public class LogEntry
    {
        private string _cachedToString;
        private string _cachedToShortString;
        /// <summary>
        /// Indexed by the numeric level value, so the order must match LogLevel from Trace at 0 to
        /// None at 6. Each entry is padded to seven characters so the columns line up.
        /// </summary>
        private static readonly string[] _cachedLevelStrings = {
            "TRACE  ", "DEBUG  ", "INFO   ", "WARNING", "ERROR  ", "FATAL  ", "NONE   "
        };
        
        /// <summary>
        /// The timestamp when the log entry was created.
        /// </summary>
        public DateTime Timestamp { get; }

        /// <summary>
        /// The log level of the entry.
        /// </summary>
        public LogLevel Level { get; }

        /// <summary>
        /// The log message content.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// The exception associated with the log entry, if any.
        /// </summary>
        public Exception Exception { get; }

        /// <summary>
        /// The category or namespace of the log source.
        /// </summary>
        public string Category { get; }
        
        /// <summary>
        /// The thread ID of the thread that created the log entry.
        /// </summary>
        public int ThreadId { get; }

        /// <summary>
        /// Creates a new log entry.
        /// </summary>
        public LogEntry(LogLevel level, string message, string category = null, Exception exception = null)
        {
            // Local time at construction, not the time the entry is later formatted.
            Timestamp = DateTime.Now;
            Level = level;
            // A null message becomes empty and a null category becomes "Default", so the
            // formatting code never appends null.
            Message = message ?? string.Empty;
            Exception = exception;
            Category = category ?? "Default";
            // The id of the thread that built the entry, which need not be the thread that formats
            // it.
            ThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Formats the log entry as a string.
        /// </summary>
        public override string ToString()
        {
            // Reusing the cached string is correct because nothing it depends on can change after
            // construction.
            if (_cachedToString != null)
                return _cachedToString;

            // Use StringBuilder with estimated capacity to avoid reallocations
            var sb = new System.Text.StringBuilder(256);
            
            sb.Append(Timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            sb.Append(' ');

            // Use cached level strings for better performance
            string levelStr = Level >= 0 && (int)Level < _cachedLevelStrings.Length 
                ? _cachedLevelStrings[(int)Level] 
                : Level.ToString().ToUpper().PadRight(7);
            // Values outside 0 to 6 use the enum's own name in upper case, or its number for
            // unnamed values, padded to seven characters.
            sb.Append(levelStr);
            sb.Append(' ');

            // Include thread ID for multithreaded debugging
            sb.Append("[Thread:");
            sb.Append(ThreadId);
            sb.Append(']');
            sb.Append(' ');

            // Example: a Warning entry in category "Net" with message "lost", made on thread 1,
            // formats as the timestamp followed by "WARNING [Thread:1] [Net]: lost".
            sb.Append('[');
            sb.Append(Category);
            sb.Append(']');
            sb.Append(": ");
            sb.Append(Message);

            // The exception's message and stack trace go on their own lines after the main text.
            if (Exception != null)
            {
                sb.AppendLine();
                sb.Append("Exception: ");
                sb.Append(Exception.Message);
                sb.AppendLine();
                sb.Append("StackTrace: ");
                sb.Append(Exception.StackTrace);
            }

            _cachedToString = sb.ToString();
            return _cachedToString;
        }

        /// <summary>
        /// Formats a log entry as a short string for console output.
        /// </summary>
        public string ToShortString()
        {
            if (_cachedToShortString != null)
                return _cachedToShortString;

            // Example: the same Warning entry in the short layout is "WARNING [Net]: lost", with
            // no timestamp or thread id.
            var sb = new System.Text.StringBuilder(128);

            string levelStr = Level >= 0 && (int)Level < _cachedLevelStrings.Length 
                ? _cachedLevelStrings[(int)Level] 
                : Level.ToString().ToUpper().PadRight(7);
            sb.Append(levelStr);
            sb.Append(' ');

            sb.Append('[');
            sb.Append(Category);
            sb.Append(']');
            sb.Append(": ");
            sb.Append(Message);

            // Only the exception message is added here, on the same line; the stack trace is not.
            if (Exception != null)
            {
                sb.Append(" | Exception: ");
                sb.Append(Exception.Message);
            }

            _cachedToShortString = sb.ToString();
            return _cachedToShortString;
        }
    }
}
