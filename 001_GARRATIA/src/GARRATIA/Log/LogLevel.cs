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
        DEBUG = 5,
        ALL = 99
    }
}
