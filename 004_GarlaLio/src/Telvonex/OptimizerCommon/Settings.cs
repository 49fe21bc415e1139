/*
 * Holds application settings as values under one registry key, read and written through a shared
 * IRegistryService. Getters read the registry on each access. The two usage-data switches are
 * written through AdminTasksHelper rather than directly. Some values pass a trailing true on both
 * read and write or delete, and that argument must stay matched for each name.
 */
using Telvonex.OptimizerCommon.Util;
using System;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon
{
    [Localizable(false)]
    internal class Settings
    {
        /// <summary>The settings' key; AdminTasks.exe writes the usage data values under it.</summary>
        internal const string RegistryPath = "SOFTWARE\\Telvonex Communications\\TELVONEX Optimizer for Milestone XProtect";

        static IRegistryService registryService = new RegistryService(RegistryPath);

        public static bool UsageDataCollectionEnabled
        {
            // Reads and writes take different routes. A set sends the tag "general" to
            // AdminTasksHelper, while a get reads "UsageDataCollection" directly.
            get => registryService.ReadBool("UsageDataCollection", false);
            set => AdminTasksHelper.UpdateUsageDataSetting("general", value);
        }

        public static bool DeviceDataCollectionEnabled
        {
            get => registryService.ReadBool("DeviceDataCollection", false);
            // The tag "device" here corresponds to the value read as "DeviceDataCollection".
            set => AdminTasksHelper.UpdateUsageDataSetting("device", value);
        }

        public static string InstallationId
        {
            get
            {
                const string NAME = "InstallationId";
                var val = registryService.ReadString(NAME);
                // On first use, when the value is missing or empty, a new GUID is written and read
                // back, so callers get what the registry holds. If that fails, Guid.Empty's string
                // is returned and nothing is stored, so the next call tries again.
                if (String.IsNullOrEmpty(val))
                {
                    try
                    {
                        registryService.WriteString(NAME, Guid.NewGuid().ToString());
                        val = registryService.ReadString(NAME);
                    }
                    catch
                    {
                        return Guid.Empty.ToString();
                    }
                }
                return val;
            }
        }

        public static Version CurrentVersion
        {
            get
            {
                const string NAME = "CurrentVersion";
                var val = registryService.ReadString(NAME);
                // Returns null when the value is absent or empty. "1.2" parses to a Version, but a
                // malformed string such as "abc" makes the constructor throw.
                if (!string.IsNullOrEmpty(val))
                    return new Version(val);
                else
                    return null;
            }
        }

        public static string ReleaseType
        {
            get
            {
                const string NAME = "ReleaseType";
                var val = registryService.ReadString(NAME, string.Empty);
                return val;
            }
        }

        public static Version LastestVersion
        {
            get => new Version(registryService.ReadString("LastestVersion", "0.0.0.0", true));
            set => registryService.WriteString("LastestVersion", value.ToString(), true);
        }

        public static bool IsUpdating
        {
            get => registryService.ReadBool("Updating", false, true);
            set
            {
                // Turning this off deletes the value instead of writing false, and the getter's
                // false fallback then covers the off state.
                if (value)
                    registryService.WriteBool("Updating", value, true);
                else
                    registryService.DeleteValue("Updating", true);
            }
        }

        public static bool IsDataCollectionSelectionMade
        {
            get => registryService.ReadBool("IsDataCollectionSelectionMade", false, true);
            set
            {
                // Uses the same delete-on-false pattern as IsUpdating.
                if (value)
                    registryService.WriteBool("IsDataCollectionSelectionMade", value, true);
                else
                    registryService.DeleteValue("IsDataCollectionSelectionMade", true);
            }
        }

        public static NotificationSetting DefaultNotificationSetting
        {
            get
            {
                const string NAME = "DefaultNotificationSetting";
                var val = registryService.ReadString(NAME, string.Empty);
                // Only the exact lowercase strings match. "Enable", an empty value or anything
                // else yields NotSet.
                switch (val)
                {
                    case "disable":
                        return NotificationSetting.Disable;

                    case "enable":
                        return NotificationSetting.Enable;

                    default:
                        return NotificationSetting.NotSet;
                }
            }
        }
    }
}
