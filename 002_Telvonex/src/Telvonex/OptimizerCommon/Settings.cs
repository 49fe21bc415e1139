namespace Telvonex.OptimizerCommon
{
    using System;
    using Telvonex.OptimizerCommon.Persistence.Stores;
    using Telvonex.OptimizerCommon.Util;

    /// <summary>
    /// Contains Telvonex Optimizer settings.
    /// </summary>
    class Settings
    {
        /// <summary>
        /// Machine-wide values are read through the process's own registry view, while writes go to
        /// both the 32-bit and the 64-bit views.
        /// </summary>
        static IRegistryService registryService = new RegistryService(@"SOFTWARE\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect");

        /// <summary>
        /// Gets or sets whether usage data collection is enabled.
        /// </summary>
        public static bool UsageDataCollectionEnabled
        {
            get
            {
                // These flags are stored per machine. Writing them needs write access to HKLM, and
                // a failure is only logged.
                return registryService.ReadBool("UsageDataCollection", false);
            }

            set
            {
                registryService.WriteBool("UsageDataCollection", value);
            }
        }

        /// <summary>
        /// Gets or sets whether device data collection is enabled.
        /// </summary>
        public static bool DeviceDataCollectionEnabled
        {
            get
            {
                return registryService.ReadBool("DeviceDataCollection", false);
            }

            set
            {
                registryService.WriteBool("DeviceDataCollection", value);
            }
        }

        /// <summary>
        /// Gets a unique installation ID or Guid.Empty if unable to get an ID.
        /// </summary>
        public static string InstallationId
        {
            get
            {
                // Regenerate installation ID if it's missing. This might occur if
                // TELVONEX Optimizer is uninstalled, but not unloaded or deleted, and
                // installed again.
                const string key = "InstallationId";
                // An empty value counts as missing and is replaced with a new one.
                var id = registryService.ReadString(key, null);
                
                if (string.IsNullOrEmpty(id))
                {
                    try
                    {
                        // The value is read back after writing. A failed write is only logged
                        // inside WriteString, so the read returns null and null is what gets
                        // returned.
                        registryService.WriteString(key, Guid.NewGuid().ToString());
                        id = registryService.ReadString(key, null);
                    }
                    catch
                    {
                        // This path is reached only if something outside WriteString throws. The
                        // result is then the all-zero GUID string.
                        return Guid.Empty.ToString();
                    }
                }

                return id;
            }
        }

        /// <summary>
        /// Gets the current version of TELVONEX Optimizer.
        /// </summary>
        public static Version CurrentVersion
        {
            get
            {
                const string key = "CurrentVersion";
                var versionString = registryService.ReadString(key, null);

                // A missing or empty value gives null. A badly formed string throws from the
                // Version constructor.
                return !string.IsNullOrEmpty(versionString) ? new Version(versionString) : null;
            }
        }

        /// <summary>
        /// Gets the Release Type of the current installed version of TELVONEX Optimizer.
        /// </summary> 
        public static string ReleaseType
        {
            get
            {
                const string key = "ReleaseType";
                return registryService.ReadString(key, string.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the latest version of TELVONEX Optimizer found online.
        /// </summary>
        public static Version LastestVersion
        {
            get
            {
                return new Version(registryService.ReadString("LastestVersion", "0.0.0.0", true));
            }

            set
            {
                // value must not be null, or ToString throws.
                registryService.WriteString("LastestVersion", value.ToString(), true);
            }
        }

        /// <summary>
        /// Kept in the notification store and not in the registry. Setting it loads the state,
        /// changes it and saves it again.
        /// </summary>
        public static DateTime? NextUpdateNotification
        {
            get
            {
                return new UserNotificationStateStore().Load().NextUpdateNotification;
            }

            set
            {
                var state = new UserNotificationStateStore().Load();
                state.NextUpdateNotification = value;
                new UserNotificationStateStore().Save(state);
            }
        }

        /// <summary>
        /// Gets or sets whether TELVONEX Optimizer is being updated.
        /// </summary>
        public static bool IsUpdating
        {
            get
            {
                // Stored per user. Setting false removes the value, and reading it back then gives
                // false.
                return registryService.ReadBool("Updating", false, true);
            }

            set
            {
                if (value)
                {
                    registryService.WriteBool("Updating", value, true);
                }
                else
                {
                    registryService.DeleteValue("Updating", true);
                }
            }
        }

        /// <summary>
        /// Stored per user. Setting false deletes the value instead of writing 0.
        /// </summary>
        public static bool IsDataCollectionSelectionMade
        {
            get
            {
                return registryService.ReadBool("IsDataCollectionSelectionMade", false, true);
            }

            set
            {
                if (value)
                {
                    registryService.WriteBool("IsDataCollectionSelectionMade", value, true);
                }
                else
                {
                    registryService.DeleteValue("IsDataCollectionSelectionMade", true);
                }
            }
        }

    }
}
