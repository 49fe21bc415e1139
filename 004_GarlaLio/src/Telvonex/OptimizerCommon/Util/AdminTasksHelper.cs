/*
 * Runs privileged maintenance tasks by starting a separate AdminTasks.exe elevated with a
 * command-line switch and waiting a fixed time for it to finish. Publish and unpublish use the
 * copy in a folder read from the registry, and the other tasks use the copy next to the running
 * assembly. Errors come back through a log file under common application data: WriteRemoteLog
 * writes it, and RunCommand reads it into the exception when the helper exits with a nonzero code.
 * A declined elevation prompt returns false, and every other failure throws.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Telvonex.LoggerRegistryConfig;
using Microsoft.Win32;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// The location for this module is "OptimizerFolder\AdminTasks.exe"
    /// The module does multiple tasks via arguments input:
    /// - Publish/Unpublish XProtect Tools folder: adnin privileges required to copy/delete files
    /// - Update Usage Data setting.
    /// - Clear a specified folder if exist and create it.
    /// See the module code for arguments checking.
    /// </summary>
    [Localizable(false)]
    internal class AdminTasksHelper
    {
        /// <summary>
        /// The path comes from the executing assembly's CodeBase URI, unescaped so that encoded
        /// characters such as spaces become plain path characters, and the executable name is added
        /// to that directory.
        /// </summary>
        public static FileInfo AdminTasksExecutable =>
            new FileInfo(Path.Combine(Path.GetDirectoryName(Uri.UnescapeDataString(new UriBuilder(Assembly.GetExecutingAssembly().CodeBase).Path)), "AdminTasks.exe"));

        /// <summary>
        /// When the registry value is missing, GetDownloadManagerFolder returns null, and the
        /// concatenation yields "\AdminTasks.exe", rooted at the current drive.
        /// </summary>
        public static FileInfo AdminTasksDownloadManagerExecutable =>
            new FileInfo(GetDownloadManagerFolder() + "\\AdminTasks.exe");

        /// <summary>
        /// This log file is shared by both sides of the exchange: WriteRemoteLog writes the
        /// message, and RunCommand reads it back through ReadRemoteLog after a failed run.
        /// </summary>
        private static FileInfo RemoteLogFile => new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Telvonex Communications", "TELVONEX Optimizer", "AdminTask.log"));

        public static bool UpdateUsageDataSetting(string type, bool enable)
        {
            // For example, type "x" with enable true produces the arguments "/uuds x 1".
            return RunCommand($"/uuds {type} {(enable ? 1 : 0)}", TimeSpan.FromSeconds(10));
        }

        public static bool PublishOptimizer()
        {
            // The true flag selects the executable from the registry folder instead of the one
            // beside this assembly.
            return RunCommand("/publish", TimeSpan.FromSeconds(30), true);
        }

        public static bool UnPublishOptimizer()
        {
            return RunCommand("/unpublish", TimeSpan.FromSeconds(30), true);
        }

        public static bool ClearPublishFolder(string folder)
        {
            // remove trailing slashes
            return RunCommand("/clearfolder" + $" \"{folder.Replace("\"", string.Empty).TrimEnd('\\')}\"", TimeSpan.FromSeconds(30));
        }

        public static void ClearRemoteLog()
        {
            // If there is no log file, nothing happens.
            if (File.Exists(RemoteLogFile.FullName))
            {
                File.Delete(RemoteLogFile.FullName);
            }
        }

        public static void WriteRemoteLog(string text)
        {
            Console.WriteLine(text);
            if (!RemoteLogFile.Directory.Exists)
            {
                Directory.CreateDirectory(RemoteLogFile.DirectoryName);
            }
            // WriteAllText replaces the whole file, so the log only ever holds the most recent
            // message, which is also echoed to the console.
            File.WriteAllText(RemoteLogFile.FullName, text);
        }

        private static string ReadRemoteLog()
        {
            // With no log file, the error message carries only the exit code.
            if (!RemoteLogFile.Exists)
            {
                return string.Empty;
            }
            return File.ReadAllText(RemoteLogFile.FullName);
        }

        private static bool RunCommand(string arguments, TimeSpan timeout, bool isDownloadsManager = false)
        {
            FileInfo executable;
            if (isDownloadsManager)
            {
                executable = AdminTasksDownloadManagerExecutable;
            }
            else
            {
                executable = AdminTasksExecutable;
            }
            // Checking existence first gives a clear message, instead of a failure from
            // Process.Start.
            if (!executable.Exists)
            {
                throw new Exception("AdminTasks.exe not found");
            }

            try
            {
                Log.Debug($"{executable.FullName} {arguments}");
                var process = Process.Start(new ProcessStartInfo
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Verb = "runas", // required in order to prompt for UAC (might be blocked by GPO)
                    FileName = executable.FullName,
                    Arguments = arguments
                });
                // Waits for at most the given timeout before the exit code is read.
                process.WaitForExit((int)timeout.TotalMilliseconds);
                if (process.ExitCode != 0)
                {
                    // This exception is not a Win32Exception, so the catch below rethrows it
                    // unchanged.
                    throw new Exception($"Error, exitcode: {process.ExitCode} {ReadRemoteLog()}");
                }
                return true;
            }
            catch (Exception ex)
            {
                // If the user declines the elevation prompt, Process.Start throws a
                // Win32Exception, and that case becomes a false result. Every other exception,
                // including the exit-code one above, propagates.
                if (ex is Win32Exception win32Ex && win32Ex.NativeErrorCode == 1223)
                {
                    // The operation was canceled by the user.
                    Log.Debug("AdminTasks was aborted by user");
                    return false;
                }
                throw;
            }
        }

        private static string GetDownloadManagerFolder()
        {
            // The key path is given explicitly under WOW6432Node, so the 32-bit view is read
            // whatever the bitness of the process. GetValue returns null when the key or the value
            // is absent.
            return (string)Microsoft.Win32.Registry.GetValue(Microsoft.Win32.Registry.LocalMachine.Name + "\\SOFTWARE\\WOW6432Node\\VideoOS\\SSCM", "InstalledPath", null);

        }
    }
}
