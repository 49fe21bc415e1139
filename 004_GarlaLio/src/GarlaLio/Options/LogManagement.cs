/*
 * Reads and changes per-module debug logging settings through the logging library and an elevated
 * helper program. LogConfiguration carries a module's key, display name, default log filename and
 * whether the user may switch its logging. LoadLogSettings initialises the logger for one module
 * and returns its settings, and GetModuleLogFiles turns those settings into files on disk.
 * UpdateLogSettings builds one command line covering every user-controlled module and runs the
 * helper found beside this assembly, elevated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Telvonex.LoggerRegistryConfig;
using GarlaLio.Properties;

namespace GarlaLio.Options
{
    internal class LogConfiguration
    {
        public string Key { get; }

        public string Name { get; }

        public string DefaultLogFilename { get; internal set; }

        public bool IsUserControlled { get; }

        public LogConfiguration(string key, string name, string defaultLogFilename, bool isUserControlled)
        {
            Key = key;
            Name = name;
            DefaultLogFilename = defaultLogFilename;
            IsUserControlled = isUserControlled;
        }
    }

    internal class LogManagement
    {
        [Localizable(false)]
        private static readonly string LogPath = @"Northwind Systems\Components\DebugLogs";
        [Localizable(false)]
        private static readonly string AdminTasksFileName = "AdminTasks.exe";

        public static DirectoryInfo ComponentsLogDirectory
        {
            get
            {
                // Every read creates the folder under the machine-wide application data folder if
                // it is missing, and returns a new DirectoryInfo.
                DirectoryInfo commonApplicationData = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
                return commonApplicationData.CreateSubdirectory(LogPath);
            }
        }

        private static FileInfo AdminTasksExecutable
        {
            get
            {
                // CodeBase is a file URI, so its path is taken and unescaped (for example %20 back
                // to a space) to get the folder that holds this assembly.
                string executingAssemblyLocation = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase).Path;
                string directoryName = Path.GetDirectoryName(Uri.UnescapeDataString(executingAssemblyLocation));
                string adminTasksPath = Path.Combine(directoryName, AdminTasksFileName);
                return new FileInfo(adminTasksPath);
            }
        }

        public static LogSettings LoadLogSettings(LogConfiguration info)
        {
            // Init runs with this module's name and key before Settings is read, and the two calls
            // must stay in this order.
            Telvonex.LoggerRegistryConfig.Log.Init(info.Name, info.Key);
            LogSettings moduleLogSettings = Telvonex.LoggerRegistryConfig.Log.Settings;
            return moduleLogSettings;
        }

        [Localizable(false)]
        public static void UpdateLogSettings(List<LogConfiguration> configurations, bool enable)
        {
            if (!AdminTasksExecutable.Exists)
            {
                throw new Exception(string.Format(Resources.NotFoundError, AdminTasksFileName));
            }

            if (enable && !ComponentsLogDirectory.Exists)
            {
                ComponentsLogDirectory.Create();
            }

            try
            {
                // For one module with key K, enable true and filename a.log, args becomes /ul
                // "K"|1|"<log folder>\a.log". Modules that are not user controlled are left out,
                // and with none the helper gets /ul alone.
                string args = "/ul";
                foreach (LogConfiguration configuration in configurations.Where(c => c.IsUserControlled))
                {
                    args += string.Format(" \"{0}\"|{1}|\"{2}\"", configuration.Key, enable ? "1" : "0", Path.Combine(ComponentsLogDirectory.FullName, configuration.DefaultLogFilename));
                }

                Log.Debug(AdminTasksExecutable.FullName + " " + args);
                ProcessStartInfo processInfo = new ProcessStartInfo()
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Verb = "runas",
                    FileName = AdminTasksExecutable.FullName,
                    Arguments = args
                };
                // The runas verb asks Windows to start the helper elevated. The wait is capped at
                // 10 seconds, and neither the wait's result nor the exit code is checked.
                Process adminTasksProcess = Process.Start(processInfo);
                adminTasksProcess.WaitForExit(10000);
            }
            catch (Exception e)
            {
                // Native error 1223 is logged as a user abort and swallowed; every other failure
                // is rethrown unchanged.
                if (e is Win32Exception && ((Win32Exception)e).NativeErrorCode == 1223)
                {
                    Log.Debug("AdminTasks was aborted by user");
                }
                else
                {
                    throw;
                }
            }
        }

        public static IList<FileInfo> GetModuleLogFiles(LogSettings logSettings)
        {
            var list = new List<FileInfo>();
            // Returns an empty list when no log file is set or that file is not on disk.
            if (string.IsNullOrWhiteSpace(logSettings.LogFile))
            {
                return list;
            }

            string logFilePattern = logSettings.LogFile;
            if (File.Exists(logFilePattern))
            {
                FileInfo fileInfo = new FileInfo(logFilePattern);
                DirectoryInfo di = new DirectoryInfo(Path.GetDirectoryName(logSettings.LogFile));
                // Lists files in the log's folder whose names begin with the log file name, so for
                // app.log both app.log and app.log.1 are returned.
                foreach (FileInfo file in di.GetFiles(fileInfo.Name + "*"))
                {
                    list.Add(file);
                }
            }
            return list;
        }
    }
}
