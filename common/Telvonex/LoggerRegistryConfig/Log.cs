using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Telvonex.LoggerRegistryConfig
{
    /// <summary>
    /// The product's log. Every line goes to the writer given to <see cref="Init(ILogWriter)"/>;
    /// the writer decides from its settings what reaches the file. Before Init nothing is written.
    /// </summary>
    public static class Log
    {
        private static ILogWriter writer;

        #region Init

        public static void Init(ILogWriter logWriter)
        {
            writer = logWriter;
        }

        /// <summary>
        /// Logs through a <see cref="RegistryLogWriter"/> reading the settings of the registry key
        /// <paramref name="key"/>.
        /// </summary>
        public static void Init(string name, string key)
        {
            Init(new RegistryLogWriter(key, name));
        }

        /// <summary>
        /// The settings of the current writer; logging off when there is none.
        /// </summary>
        public static LogSettings Settings => writer?.Settings ?? new LogSettings();

        #endregion

        #region Write

        public static void Debug(string text) => Write(LogType.Debug, text, null);
        public static void Debug(string text, Exception exception) => Write(LogType.Debug, text, exception);
        public static void Debug(string format, params object[] args) => Write(LogType.Debug, Format(format, args), null);

        public static void Info(string text) => Write(LogType.Info, text, null);
        public static void Info(string text, Exception exception) => Write(LogType.Info, text, exception);
        public static void Info(string format, params object[] args) => Write(LogType.Info, Format(format, args), null);

        public static void Warn(string text) => Write(LogType.Warn, text, null);
        public static void Warn(string text, Exception exception) => Write(LogType.Warn, text, exception);
        public static void Warn(string format, params object[] args) => Write(LogType.Warn, Format(format, args), null);

        public static void Error(string text) => Write(LogType.Error, text, null);
        public static void Error(string text, Exception exception) => Write(LogType.Error, text, exception);
        public static void Error(string format, params object[] args) => Write(LogType.Error, Format(format, args), null);

        /// <summary>
        /// A text that does not fit its arguments is logged as it stands, followed by them.
        /// </summary>
        private static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0)
                return format;
            try
            {
                return string.Format(CultureInfo.InvariantCulture, format, args);
            }
            catch (FormatException)
            {
                return format + " " + string.Join(" ", args);
            }
        }

        private static void Write(LogType type, string text, Exception exception)
        {
            var current = writer;
            if (current == null)
                return;
            // Logging must never break the caller.
            try
            {
                if (exception == null)
                    current.Write(type, text);
                else
                    current.Write(type, text, exception);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Log write failed: " + ex.Message);
            }
        }

        #endregion
    }

    /// <summary>
    /// Logging for tasks nobody awaits.
    /// </summary>
    public static class LogTaskExtensions
    {
        /// <summary>
        /// Logs the exception of the task as an error when the task faults.
        /// </summary>
        public static void LogError(this Task task)
        {
            task.ContinueWith(
                t => Log.Error("Task failed", t.Exception.InnerException ?? t.Exception),
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
