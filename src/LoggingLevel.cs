/*
 * The older four-step logging scale that the UI code compares against: each step shows more than
 * the one before it, so "level >= LoggingLevel.Verbose" means Verbose or Debug. LogLevelExtensions
 * converts between this scale and LogLevel.
 */
namespace galdafen
{
    /// <summary>
    /// Legacy logging level, from the least output to the most.
    /// </summary>
    public enum LoggingLevel
    {
        /// <summary>
        /// Errors only.
        /// </summary>
        Minimal,

        /// <summary>
        /// Warnings and errors.
        /// </summary>
        Normal,

        /// <summary>
        /// Informational messages as well.
        /// </summary>
        Verbose,

        /// <summary>
        /// Everything, debugging messages included.
        /// </summary>
        Debug
    }
}
