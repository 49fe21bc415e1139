using System;

namespace Telvonex.LoggerRegistryConfig
{
    /// <summary>
    /// The severity of a log line. The order matters: a writer set to a level writes that level
    /// and every level after it.
    /// </summary>
    public enum LogType
    {
        Debug,
        Info,
        Warn,
        Error
    }

    /// <summary>
    /// How one component logs: whether logging is on, the lowest level written and the file the
    /// lines are appended to.
    /// </summary>
    public class LogSettings
    {
        public bool IsEnable { get; set; }

        public LogType LogLevel { get; set; } = LogType.Debug;

        /// <summary>
        /// The full path of the log file; empty when none is configured.
        /// </summary>
        public string LogFile { get; set; } = string.Empty;
    }

    /// <summary>
    /// Something that writes the lines given to <see cref="Log"/>.
    /// </summary>
    public interface ILogWriter
    {
        string Name { get; }

        LogSettings Settings { get; set; }

        void Write(LogType type, string text);

        void Write(LogType type, string text, Exception exception);
    }
}
