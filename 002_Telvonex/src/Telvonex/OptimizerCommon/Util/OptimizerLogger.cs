/*
 * Writes log entries both to a shared registry-configured writer and to the platform log. The
 * writer is held in a static field shared by all instances. The first constructor creates it, and
 * any constructor called with reloadSettings true creates it again. While the field is null, every
 * method skips it and uses only the platform log.
 */
namespace Telvonex.OptimizerCommon.Util
{
    using System;
    using System.Diagnostics;
    using Telvonex.LoggerRegistryConfig;
    using VideoOS.Platform;

    /// <summary>
    /// TELVONEX Optimizer Logger wrapper.
    /// </summary>
    class OptimizerLogger : ILogWriter
    {
        // Reference to TELVONEX Optimizer's logger.
        private static ILogWriter telvonexLogWriter;
        public OptimizerLogger(bool reloadSettings = false)
        {
            // Later instances reuse the existing writer unless reloadSettings forces a new one to
            // be built.
            if (telvonexLogWriter == null || reloadSettings)
            {
                try
                {
                    telvonexLogWriter = new RegistryLogWriter("TelvonexXProtectPlugins", "TELVONEX XProtect Plugins");
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Error Telvonex logging: " + ex.Message);
                    // If creation fails, the field keeps its earlier value, which is null on first
                    // use. This entry then goes to the platform log and, after a reload, also to
                    // the old writer.
                    Write(LogType.Error, "Error Telvonex logging", ex);
                }
            }
        }

        public string Name
        {
            get
            {
                // Without a writer, Name gives an empty string and Settings gives null, so callers
                // need not check for a writer.
                if (telvonexLogWriter == null)
                    return string.Empty;
                else
                    return telvonexLogWriter.Name;
            }
        }

        public LogSettings Settings
        {
            get
            {
                if (telvonexLogWriter == null)
                    return null;
                else
                    return telvonexLogWriter.Settings;
            }
            set
            {
                if (telvonexLogWriter != null)
                    telvonexLogWriter.Settings = value;
            }
        }

        public void Write(LogType type, string text)
        {
            if (telvonexLogWriter != null)
                telvonexLogWriter.Write(type, text);

            // The ?. skips platform logging when no EnvironmentManager instance exists. Only
            // LogType.Error entries are flagged as errors there.
            VideoOS.Platform.EnvironmentManager.Instance?.Log(type == LogType.Error, "TelvonexOptimizer", text);
        }

        public void Write(LogType type, string text, Exception exception)
        {
            if (telvonexLogWriter != null)
                telvonexLogWriter.Write(type, text, exception);

            // Only the platform log gets the message and stack trace appended; a null exception
            // leaves the text unchanged.
            if (exception != null)
            {
                // The message and stack trace are added only for the platform log. The Telvonex writer
                // gets the exception object itself.
                text += "\n" + exception.Message + "\n" + exception.StackTrace;
            }
            VideoOS.Platform.EnvironmentManager.Instance?.Log(type == LogType.Error, "TelvonexOptimizer", text);
        }
    }
}
