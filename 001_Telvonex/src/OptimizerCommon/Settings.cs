/*
 * Static accessors for persistent settings, mostly through one RegistryService on a single
 * application key. Machine-wide values hold data collection consent, the installation id, the
 * installed version and the release type. Per-user values hold the latest known version and the
 * update flags. The next update reminder is kept in the platform's per-user options configuration
 * through UserNotificationStateStore instead. No value is cached; every access goes back to
 * storage.
 */
using System;
using Telvonex.OptimizerCommon.Persistence.Stores;
using Telvonex.OptimizerCommon.Util;

namespace Telvonex.OptimizerCommon
{
    internal class Settings
    {
        private static IRegistryService registryService =
            new RegistryService(@"SOFTWARE\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect");

        public static bool UsageDataCollectionEnabled
        {
            get { return registryService.ReadBool("UsageDataCollection", false); }
            // The setter writes the 32-bit machine view, and on 64-bit Windows the 64-bit view
            // too; registry errors are logged, not thrown.
            set { registryService.WriteBool("UsageDataCollection", value); }
        }

        public static bool DeviceDataCollectionEnabled
        {
            get { return registryService.ReadBool("DeviceDataCollection", false); }
            set { registryService.WriteBool("DeviceDataCollection", value); }
        }

        // Installation settings

        public static string InstallationId
        {
            get
            {
                string keyName = "InstallationId";
                var installationId = registryService.ReadString(keyName, null);
                // Null and empty both count as missing, so an empty stored value is replaced by a
                // new GUID.
                if (string.IsNullOrEmpty(installationId))
                {
                    // If the value is missing a new one is created; if that fails, an empty guid is returned
                    try
                    {
                        registryService.WriteString(keyName, Guid.NewGuid().ToString());
                        // Reading back returns what the registry now holds; WriteString logs its
                        // own failures instead of throwing.
                        installationId = registryService.ReadString(keyName, null);
                    }
                    catch (Exception)
                    {
                        return Guid.Empty.ToString();
                    }
                }

                return installationId;
            }
        }

        public static Version CurrentVersion
        {
            get
            {
                string keyName = "CurrentVersion";

                string installedVersion = registryService.ReadString(keyName, null);
                if (!string.IsNullOrEmpty(installedVersion))
                {
                    return new Version(installedVersion);
                }

                return null;
            }
        }

        public static string ReleaseType
        { 
            get 
            {
                string keyName = "ReleaseType";

                return registryService.ReadString(keyName, string.Empty);
            }
        }

        // Update settings
        public static Version LastestVersion
        {
            get
            {
                string version = registryService.ReadString("LastestVersion", "0.0.0.0", true);
                return new Version(version);
            }
            set
            {
                registryService.WriteString("LastestVersion", value.ToString(), true);
            }
        }

        // Update reminders
        public static DateTime? NextUpdateNotification
        {
            get
            {
                // Load throws when the application is not logged on; a missing record loads as a
                // fresh state whose reminder is null.
                var stateStore = new UserNotificationStateStore();
                var state = stateStore.Load();
                return state.NextUpdateNotification;
            }
            set
            {
                var stateStore = new UserNotificationStateStore();
                // Read-modify-write: the whole state is loaded, one field is set and the record is
                // saved back, keeping its other fields.
                var state = stateStore.Load();
                state.NextUpdateNotification = value;
                stateStore.Save(state);
            }
        }

        // Remove update state
        public static bool IsUpdating
        {
            get { return registryService.ReadBool("Updating", false, true); }
            set
            {
                // False deletes the value rather than writing 0; since a missing value reads as
                // false, both mean not set.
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

        public static bool IsDataCollectionSelectionMade
        {
            get { return registryService.ReadBool("IsDataCollectionSelectionMade", false, true); }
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
