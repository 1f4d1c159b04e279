namespace OBVITIX.Log
{
    /// <summary>
    /// Define the log levels.
    /// </summary>
    public enum LogLevel
    {
        NONE = 0,
        FATAL = 1,
        ERROR = 2,
        WARN = 3,
        INFO = 4,
        Debug = DEBUG, // same level as DEBUG; declared first so ToString() gives "DEBUG"
        DEBUG = 5,
        FINE = 6,
        /// <summary>
        /// ALL sits above every named level.
        /// </summary>
        ALL = 99
    }
}
