using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Win32;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Util;

namespace AdminTasks
{
    /// <summary>
    /// AdminTasks.exe: does, in its own (elevated) process, the setting changes that
    /// <see cref="AdminTasksHelper"/> and the log management ask for:
    /// <list type="bullet">
    /// <item><c>/uuds general|device 1|0</c>: usage or device data collection on or off;</item>
    /// <item><c>/ul "key"|1|"file" ...</c>: per component, logging on (at Debug level, to the file) or off.</item>
    /// </list>
    /// Exit code 0 on success; otherwise 1, with the error text in the remote log that the caller reads.
    /// </summary>
    [Localizable(false)]
    internal static class Program
    {
        private static int Main(string[] args)
        {
            try
            {
                AdminTasksHelper.ClearRemoteLog();
                switch (args.FirstOrDefault()?.ToLowerInvariant())
                {
                    case "/uuds":
                        UpdateUsageDataSetting(args.Skip(1).ToArray());
                        break;
                    case "/ul":
                        UpdateLogSettings(args.Skip(1).ToArray());
                        break;
                    default:
                        throw new ArgumentException("Unknown command: " + string.Join(" ", args));
                }

                return 0;
            }
            catch (Exception e)
            {
                AdminTasksHelper.WriteRemoteLog(e.Message);
                return 1;
            }
        }

        /// <summary>/uuds general|device 1|0: the value that Settings reads.</summary>
        private static void UpdateUsageDataSetting(string[] args)
        {
            if (args.Length != 2 || (args[1] != "0" && args[1] != "1"))
            {
                throw new ArgumentException("Usage: /uuds general|device 1|0");
            }

            string name;
            switch (args[0])
            {
                case "general":
                    name = "UsageDataCollection";
                    break;
                case "device":
                    name = "DeviceDataCollection";
                    break;
                default:
                    throw new ArgumentException("Unknown usage data type: " + args[0]);
            }

            new RegistryService(Settings.RegistryPath).WriteBool(name, args[1] == "1");
        }

        /// <summary>
        /// /ul followed by one key|enable|file per component (the quotes are taken off by the
        /// command line): the values that RegistryLogWriter reads.
        /// </summary>
        private static void UpdateLogSettings(string[] args)
        {
            foreach (string arg in args)
            {
                string[] parts = arg.Split('|');
                if (parts.Length != 3 || parts[0].Trim('"').Length == 0 || (parts[1] != "0" && parts[1] != "1"))
                {
                    throw new ArgumentException("Usage: /ul \"key\"|1|\"file\" ...; not: " + arg);
                }

                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryLogWriter.RegistryPath + @"\" + parts[0].Trim('"')))
                {
                    bool enable = parts[1] == "1";
                    key.SetValue(RegistryLogWriter.EnableValue, enable ? 1 : 0, RegistryValueKind.DWord);
                    if (enable)
                    {
                        key.SetValue(RegistryLogWriter.LogLevelValue, LogType.Debug.ToString());
                        key.SetValue(RegistryLogWriter.LogFileValue, parts[2].Trim('"'));
                    }
                }
            }
        }
    }
}
