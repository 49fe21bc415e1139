using System;
using Microsoft.Win32;
using Telvonex.LoggerRegistryConfig;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// The base class for common functionality related to managing Optimizers settings in the Windows Registry.
    /// </summary>
    class RegistryService : IRegistryService
    {
        private string baseKeyPath;

        /// <summary>
        /// Constructor for the Base Registry Service, that is to be used for accessing Optimizers settings in the Windows Registry.
        /// </summary>
        /// <param name="path">The path to the node on which the Optimizer is to read/write values, e.g. "Software\Telvonex Communication\TELVONEX Optimizer for Milestone xProtect" </param>
        public RegistryService(string path)
        {
            baseKeyPath = path;
        }

        /// <summary>
        /// ReadString() will retrieve a String value from the path supplied in the constructor. 
        /// </summary>
        /// <param name="name">The name of the key for which the value is to be retrieved</param>
        /// <param name="defaultValue">A default value to be return in case the key is not present or an error occurs</param>
        /// <param name="isUserSpecific">Specifies if the setting is stored in user specific registry</param>
        /// <returns>The value on associated with the supplied key, if the key exist and there is no exceptions thrown</returns>
        public string ReadString(string name, string defaultValue = null, bool isUserSpecific = false)
        {
            // The default is kept whenever the key is missing, the value is absent, or the read
            // throws.
            var value = defaultValue;
            try
            {
                RegistryKey rkey;
                if (isUserSpecific)
                {
                    // Reads use the process's default registry view, while machine-wide writes go
                    // to both the 32-bit and 64-bit views so either bitness of process finds the
                    // value.
                    rkey = Registry.CurrentUser.OpenSubKey(baseKeyPath);
                }
                else
                {
                    rkey = Registry.LocalMachine.OpenSubKey(baseKeyPath);
                }
                if (rkey != null)
                {
                    // A value stored with a non-string kind throws on this cast and is logged, and
                    // the default is returned.
                    value = (String)rkey.GetValue(name, defaultValue);
                }
            }
            catch (Exception e)
            {
                Log.Error($"Failed to read {name} value (using default: {value})", e);
            }

            return value;
        }


        /// <summary>
        /// WriteString() will create a registry key specifing the supplied value, on the path supplied in the constructor. 
        /// </summary>
        /// <param name="name">The name of the key</param>
        /// <param name="value">The value to associate with the key</param>
        /// <param name="isUserSpecific">Specifies if the setting is stored in user specific registry</param>
        public void WriteString(string name, string value, bool isUserSpecific = false)
        {
            // Failures are logged and swallowed, so callers cannot tell that a write did not
            // happen.
            try
            {
                if (isUserSpecific)
                {
                    const RegistryHive hive = RegistryHive.CurrentUser;
                    GetAppKey(hive, RegistryView.Default).SetValue(name, value, RegistryValueKind.String);
                }
                else
                {
                    const RegistryHive hive = RegistryHive.LocalMachine;
                    // Always store using 32-bit view
                    GetAppKey(hive, RegistryView.Registry32).SetValue(name, value, RegistryValueKind.String);

                    // If possible, also store using 64-bit view
                    if (Environment.Is64BitOperatingSystem)
                    {
                        GetAppKey(hive, RegistryView.Registry64).SetValue(name, value, RegistryValueKind.String);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error($"Failed to write {name} value", e);
            }
        }

        /// <summary>
        /// ReadBool() will retrieve a Boolean value from the path supplied in the constructor. 
        /// </summary>
        /// <param name="name">The name of the key for which the value is to be retrieved</param>
        /// <param name="defaultValue">A default value to be return in case the key is not present or an error occurs"</param>
        /// <param name="isUserSpecific">Specifies if the setting is stored in user specific registry</param>
        /// <returns>The value on associated with the supplied key, if the key exist and there is no exceptions thrown</returns>
        public bool ReadBool(string name, bool defaultValue, bool isUserSpecific = false)
        {
            // A missing key or a present key with a missing value yields the default.
            var value = defaultValue;
            try
            {
                RegistryKey rKey;
                if (isUserSpecific)
                {
                    rKey = Registry.CurrentUser.OpenSubKey(baseKeyPath);
                }
                else
                {
                    rKey = Registry.LocalMachine.OpenSubKey(baseKeyPath);
                }
                if (rKey != null)
                {
                    // Only DWORD values work here; any other kind throws on the cast and falls
                    // back to the default.
                    value = ((Int32)rKey.GetValue(name, defaultValue ? 1 : 0) != 0);
                }
            }
            catch (Exception e)
            {
                Log.Error($"Failed to read {name} value (using default: {value.ToString()})", e);
            }
            return value;
        }

        /// <summary>
        /// WriteBool() will create a registry key specifing the supplied value, on the path supplied in the constructor. 
        /// </summary>
        /// <param name="name">The name of the key</param>
        /// <param name="boolean">Sets to True or False </param>
        /// <param name="isUserSpecific">Specifies if the setting is stored in user specific registry</param>
        public void WriteBool(string name, bool boolean, bool isUserSpecific = false)
        {
            try
            {
                // Stored as the DWORD values 1 or 0 to match what ReadBool expects.
                var data = boolean ? 1 : 0;

                if (isUserSpecific)
                {
                    const RegistryHive hive = RegistryHive.CurrentUser;
                    GetAppKey(hive, RegistryView.Default).SetValue(name, data, RegistryValueKind.DWord);
                }
                else
                {
                    const RegistryHive hive = RegistryHive.LocalMachine;
                    // Always store using 32-bit view
                    GetAppKey(hive, RegistryView.Registry32).SetValue(name, data, RegistryValueKind.DWord);

                    // If possible, also store using 64-bit view
                    if (Environment.Is64BitOperatingSystem)
                    {
                        GetAppKey(hive, RegistryView.Registry64).SetValue(name, data, RegistryValueKind.DWord);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error($"Failed to write {name} value", e);
            }
        }

        /// <summary>
        /// DeleteValue() will delete a registry key specifing the supplied value, on the path supplied in the constructor. 
        /// </summary>
        /// <param name="name">The name of the key</param>
        /// <param name="isUserSpecific">Specifies if the setting is stored in user specific registry</param>
        public void DeleteValue(string name, bool isUserSpecific = false)
        {
            // DeleteValue throws when the value is absent, so deleting something that does not
            // exist is logged as an error.
            try
            {
                if (isUserSpecific)
                {
                    const RegistryHive hive = RegistryHive.CurrentUser;
                    GetAppKey(hive, RegistryView.Default).DeleteValue(name);
                }
                else
                {
                    const RegistryHive hive = RegistryHive.LocalMachine;
                    // Always store using 32-bit view
                    GetAppKey(hive, RegistryView.Registry32).DeleteValue(name);

                    // If possible, also use 64-bit view
                    if (Environment.Is64BitOperatingSystem)
                    {
                        // If the 32-bit delete throws, the 64-bit view is not reached and keeps
                        // its value.
                        GetAppKey(hive, RegistryView.Registry64).DeleteValue(name);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error($"Failed to delete value: \"{name}\"", e);
            }
        }

        /// <summary>
        /// Gets the Optimizer application root registry key.
        /// </summary>
        /// <param name="registryHive">Specifies which top level node in the registry to use.</param>
        /// <param name="registryView">Specifies what view of the Windows registry is being used, i.e. full or 64/32-bit virtualized view.</param>
        /// <returns>The application root registry key.</returns>
        public RegistryKey GetAppKey(RegistryHive registryHive, RegistryView registryView)
        {
            var hiveKey = RegistryKey.OpenBaseKey(registryHive, registryView);
            // Creates the key path if it does not exist and opens it writable; the caller owns the
            // returned key.
            return hiveKey.CreateSubKey(baseKeyPath, true);
        }
    }
}
