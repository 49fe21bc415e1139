using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace Telvonex.LoggerRegistryConfig
{
    /// <summary>
    /// Writes log lines to the file named in the registry. Each component has its own key under
    /// HKEY_CURRENT_USER\<see cref="RegistryPath"/>, holding:
    /// <list type="bullet">
    /// <item><see cref="EnableValue"/>: DWORD 1 or 0 (or the text "1"/"0"/"true"/"false"), logging on or off;</item>
    /// <item><see cref="LogLevelValue"/>: the lowest level written, its name (Debug, Info, Warn, Error) or number 0-3;</item>
    /// <item><see cref="LogFileValue"/>: the full path of the file the lines are appended to.</item>
    /// </list>
    /// The settings are read once, when the writer is made; a missing key means logging off.
    /// </summary>
    [Localizable(false)]
    public class RegistryLogWriter : ILogWriter
    {
        public const string RegistryPath = @"Software\Northwind Systems\Components\Logging";
        public const string EnableValue = "Enable";
        public const string LogLevelValue = "LogLevel";
        public const string LogFileValue = "LogFile";

        private readonly object fileLock = new object();

        /// <param name="name">The component's registry key under <see cref="RegistryPath"/>.</param>
        /// <param name="displayName">The name written on each line.</param>
        public RegistryLogWriter(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
            Settings = ReadSettings(name);
        }

        public string Name { get; }

        public string DisplayName { get; }

        public LogSettings Settings { get; set; }

        public void Write(LogType type, string text)
        {
            Write(type, text, null);
        }

        /// <summary>
        /// Appends one line (and the exception, when there is one) unless logging is off, the
        /// level is below the set level or no file is set.
        /// </summary>
        public void Write(LogType type, string text, Exception exception)
        {
            var settings = Settings;
            if (settings == null || !settings.IsEnable || type < settings.LogLevel || string.IsNullOrWhiteSpace(settings.LogFile))
                return;

            string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}",
                DateTime.Now, type, DisplayName, text);
            if (exception != null)
                line += Environment.NewLine + exception;

            lock (fileLock)
            {
                string folder = Path.GetDirectoryName(settings.LogFile);
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
                File.AppendAllText(settings.LogFile, line + Environment.NewLine);
            }
        }

        private static LogSettings ReadSettings(string name)
        {
            var settings = new LogSettings();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath + @"\" + name))
            {
                if (key == null)
                    return settings;

                string enable = Convert.ToString(key.GetValue(EnableValue, 0), CultureInfo.InvariantCulture);
                settings.IsEnable = enable == "1" || enable.Equals("true", StringComparison.OrdinalIgnoreCase);

                string level = Convert.ToString(key.GetValue(LogLevelValue, string.Empty), CultureInfo.InvariantCulture);
                if (Enum.TryParse(level, true, out LogType logType) && Enum.IsDefined(typeof(LogType), logType))
                    settings.LogLevel = logType;

                settings.LogFile = Convert.ToString(key.GetValue(LogFileValue, string.Empty), CultureInfo.InvariantCulture);
            }
            return settings;
        }
    }
}
