namespace Telvonex.OptimizerCommon.Util
{
    using System;
    using Microsoft.Win32;
    using Telvonex.LoggerRegistryConfig;

    /// <summary>
    /// Service class for accessing data in the registry as strings.
    /// </summary>
    class RegistryService : IRegistryService
    {
        string baseKeyPath;

        public RegistryService(string path)
        {
            baseKeyPath = path;
        }

        /// <summary>
        /// Gets a specific key value from the registry.
        /// </summary>
        /// <param name="name">Name of key.</param>
        /// <param name="defaultValue">Returned if the key is not found or error occurs.</param>
        /// <param name="isUserSpecific"><c>True</c> returns user-specific setting,<c>False</c> return machine wide setting.</param>
        /// <returns></returns>
        public string ReadString(string name, string defaultValue, bool isUserSpecific = false)
        {
            var returnValue = defaultValue;

            try
            {
                // OpenSubKey uses the registry view of the running process. It returns null when
                // the key is missing, and then the default is kept.
                var rk = isUserSpecific
                    ? Registry.CurrentUser.OpenSubKey(baseKeyPath)
                    : Registry.LocalMachine.OpenSubKey(baseKeyPath);
                
                if (rk != null)
                {
                    // A value stored as anything other than a string throws InvalidCastException
                    // here. That is logged, and the default is returned.
                    returnValue = (string)rk.GetValue(name, defaultValue);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to read {name} value (using default: {returnValue})", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Writes strings to the registry.
        /// </summary>
        /// <param name="name">Name of the key.</param>
        /// <param name="value">Value of the key.</param>
        /// <param name="isUserSpecific"><c>True</c> writes user-specific setting, <c>False</c> writes machine wide setting.</param>
        public void WriteString(string name, string value, bool isUserSpecific = false)
        {
            try
            {
                if (isUserSpecific)
                {
                    RegistryHive registryHive = RegistryHive.CurrentUser;

                    // GetAppKey creates the key if it is missing, so writes do not fail because of
                    // an absent path.
                    var key = GetAppKey(registryHive, RegistryView.Default);
                    key.SetValue(name, value, RegistryValueKind.String);
                }
                else
                {
                    RegistryHive registryHive = RegistryHive.LocalMachine;

                    // Machine values are written to both registry views, so 32-bit and 64-bit
                    // processes read the same value.
                    var key = GetAppKey(registryHive, RegistryView.Registry32);
                    key.SetValue(name, value, RegistryValueKind.String);

                    // If the 32-bit write succeeds but the 64-bit write fails, the two views are
                    // left holding different values.
                    if (Environment.Is64BitOperatingSystem)
                    {
                        key = GetAppKey(registryHive, RegistryView.Registry64);
                        key.SetValue(name, value, RegistryValueKind.String);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error($"Failed to write {name} value", e);
            }
        }

        /// <summary>
        /// Gets boolean from the registry.
        /// </summary>
        /// <param name="defaultValue">Return this value if no value exist or in case of errors.</param>
        /// <returns>The boolean value</returns>
        public bool ReadBool(string name, bool defaultValue, bool isUserSpecific = false)
        {
            bool returnValue = defaultValue;

            try
            {
                var rk = isUserSpecific
                    ? Registry.CurrentUser.OpenSubKey(baseKeyPath)
                    : Registry.LocalMachine.OpenSubKey(baseKeyPath);

                if (rk != null)
                {
                    // A missing value reads as defaultValue, as does a missing key or an error.
                    // A non-DWORD value fails the cast and also gives the default.
                    returnValue = (int)rk.GetValue(name, defaultValue ? 1 : 0) != 0;
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to read {name} value (using default: {returnValue.ToString()})", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Writes boolean to registry.
        /// </summary>
        /// <param name="boolean">Value to write.</param>
        public void WriteBool(string name, bool boolean, bool isUserSpecific = false)
        {
            try
            {
                int value = boolean ? 1 : 0;

                if (isUserSpecific)
                {
                    RegistryHive registryHive = RegistryHive.CurrentUser;

                    var key = GetAppKey(registryHive, RegistryView.Default);
                    key.SetValue(name, value, RegistryValueKind.DWord);
                }
                else
                {
                    RegistryHive registryHive = RegistryHive.LocalMachine;

                    var key = GetAppKey(registryHive, RegistryView.Registry32);
                    key.SetValue(name, value, RegistryValueKind.DWord);

                    if (Environment.Is64BitOperatingSystem)
                    {
                        key = GetAppKey(registryHive, RegistryView.Registry64);
                        key.SetValue(name, value, RegistryValueKind.DWord);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to write {name} value", ex);
            }
        }

        /// <summary>
        /// Deletes a value in registry.
        /// </summary>
        /// <param name="name">Verbose name of the registry value.</param>
        public void DeleteValue(string name, bool isUserSpecific = false)
        {
            try
            {
                if (isUserSpecific)
                {
                    RegistryHive registryHive = RegistryHive.CurrentUser;

                    var key = GetAppKey(registryHive, RegistryView.Default);
                    // Deleting a value that does not exist throws. That is caught and logged as an
                    // error.
                    key.DeleteValue(name);
                }
                else
                {
                    RegistryHive registryHive = RegistryHive.LocalMachine;

                    var key = GetAppKey(registryHive, RegistryView.Registry32);
                    // If the 32-bit delete throws, the 64-bit view is never touched.
                    key.DeleteValue(name);

                    if (Environment.Is64BitOperatingSystem)
                    {
                        key = GetAppKey(registryHive, RegistryView.Registry64);
                        key.DeleteValue(name);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to delete value: \"{name}\"", ex);
            }
        }

        /// <summary>
        /// Creates the base key if needed and opens it writable. The returned key is not disposed.
        /// </summary>
        public RegistryKey GetAppKey(RegistryHive registryHive, RegistryView registryView)
        {
            // Base path where all subkeys are stored
            return RegistryKey.OpenBaseKey(registryHive, registryView)
                .CreateSubKey(baseKeyPath, true);
        }
    }
}
